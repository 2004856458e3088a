namespace BririNo
{
    partial class MainForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.designSurface = new Sage.Reporting.Engine.UserInterface.DesignSurface();
            this.dotNetBarManager = new DevComponents.DotNetBar.DotNetBarManager(this.components);
            this.barBottomDockSite = new DevComponents.DotNetBar.DockSite();
            this.barLeftDockSite = new DevComponents.DotNetBar.DockSite();
            this.barRightDockSite = new DevComponents.DotNetBar.DockSite();
            this.barTopDockSite = new DevComponents.DotNetBar.DockSite();
            this.zoomSlider = new Sage.UI.ZoomSlider();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.fileExplorer = new Sage.Reporting.Engine.UserInterface.FileExplorer();
            this.startupPage = new BririNo.StartupPage();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // designSurface
            // 
            this.designSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designSurface.Name = "designSurface";
            this.designSurface.Visible = false;
            this.designSurface.ReportPropertyChanged += new System.EventHandler(this.designSurface_ReportPropertyChanged);
            // 
            // dotNetBarManager
            // 
            this.dotNetBarManager.BottomDockSite = this.barBottomDockSite;
            this.dotNetBarManager.LeftDockSite = this.barLeftDockSite;
            this.dotNetBarManager.RightDockSite = this.barRightDockSite;
            this.dotNetBarManager.TopDockSite = this.barTopDockSite;
            this.dotNetBarManager.ParentForm = this;
            // 
            // barBottomDockSite
            // 
            this.barBottomDockSite.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barBottomDockSite.Name = "barBottomDockSite";
            this.barBottomDockSite.Size = new System.Drawing.Size(1000, 0);
            // 
            // barLeftDockSite
            // 
            this.barLeftDockSite.Dock = System.Windows.Forms.DockStyle.Left;
            this.barLeftDockSite.Name = "barLeftDockSite";
            this.barLeftDockSite.Size = new System.Drawing.Size(0, 700);
            // 
            // barRightDockSite
            // 
            this.barRightDockSite.Dock = System.Windows.Forms.DockStyle.Right;
            this.barRightDockSite.Name = "barRightDockSite";
            this.barRightDockSite.Size = new System.Drawing.Size(0, 700);
            // 
            // barTopDockSite
            // 
            this.barTopDockSite.Dock = System.Windows.Forms.DockStyle.Top;
            this.barTopDockSite.Name = "barTopDockSite";
            this.barTopDockSite.Size = new System.Drawing.Size(1000, 0);
            // 
            // zoomSlider
            // 
            this.zoomSlider.Name = "zoomSlider";
            // 
            // pictureBox
            // 
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(16, 16);
            // 
            // fileExplorer
            // 
            this.fileExplorer.Name = "fileExplorer";
            // 
            // startupPage
            // 
            this.startupPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.startupPage.Name = "startupPage";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.designSurface);
            this.Controls.Add(this.startupPage);
            this.Controls.Add(this.barLeftDockSite);
            this.Controls.Add(this.barRightDockSite);
            this.Controls.Add(this.barTopDockSite);
            this.Controls.Add(this.barBottomDockSite);
            this.Icon = global::BririNo.Properties.Resources.Program;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
