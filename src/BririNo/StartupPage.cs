/*
 * A start page control that colours its header and link panels from the active DotNetBar scheme,
 * lists recent files in five fixed link slots, and hands link clicks to the owning main form. The
 * constructor builds the controls, subscribes to scheme changes and applies the current scheme;
 * Dispose removes that subscription. Setting Owner loads the recent-file slots, and the report and
 * recent-file links reload them after their command runs. Commands go through InvokeCommand, which
 * passes any exception to the owner's HandleException, so Owner must be set before a link is
 * clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sage.UI;
using Sage.Reporting.Model;
using Sage.Reporting.Engine;
using Sage.Reporting.Engine.UserInterface;
using BririNo.Properties;
using DevComponents.DotNetBar;

namespace BririNo
{
	/// <summary>
	/// UserControl to show as Startup page.
	/// </summary>
	internal class StartupPage : UserControl
	{
		/// <summary />
		public StartupPage()
		{
			// InitializeComponent must run first, because OnInitialise themes the designer-created
			// panels and hides one of them; in the other order those fields would still be null.
			InitializeComponent();
			OnInitialise();
		}

		#region Assigned controls

		private MainForm _oOwner;

	    /// <summary>
	    /// Built on first use by GetPanels and then reused for every later scheme change.
	    /// </summary>
	    private PanelEx[] Panels;

	    /// <summary>
	    /// Built on first use by GetLabels; holds the welcome panel, the five start links and the
	    /// five recent-file slots.
	    /// </summary>
	    private PanelEx[] Labels;

		#endregion

		#region Initialisation + Cleanup

		private void OnInitialise()
		{
			// SchemeManager.Active holds this handler, and through it this control, until Dispose
			// removes it.
			SchemeManager.Active.ColorSchemeChanged += Active_ColorSchemeChanged;
			OnInitialiseColorScheme();

			var oSettings = new Sage.Reporting.Engine.Settings();

			// The configure-data-sources link stays visible only when the reporting settings allow
			// data source editing.
			if (!oSettings.DataSourceEditing)
			{
				configureDataSourcesStartItem.Visible = false;
			}
		}

		private void Active_ColorSchemeChanged(object sender, EventArgs e)
		{
			OnInitialiseColorScheme();
		}

	    private PanelEx[] GetPanels()
	    {
	        // The ?? assignment creates the array on the first call and returns the same array on
	        // every later call.
	        return Panels ?? (Panels = new[]
	                                       {
	                                           pnlGettingStartedHeader, pnlRecentFilesHeader, pnlCopyright
	                                       });
	    }

        private PanelEx[] GetLabels()
	    {
	        return Labels ?? (Labels = new[]
	                                       {
	                                           pnlWelcome,
                                               whatsNewStartItem,
	                                           howDoIStartItem,
	                                           createNewReportStartItem,
	                                           openReportStartItem,
	                                           configureDataSourcesStartItem,
	                                           recentFile1,
	                                           recentFile2,
	                                           recentFile3,
	                                           recentFile4,
	                                           recentFile5
	                                       });
	    }

	    private void OnInitialiseColorScheme()
		{
			var oScheme = SchemeManager.Active;
			// Only a Gray or Black scheme base is handled; any other base applies no colour
			// changes here.
			if (oScheme.ColorSchemeBase == Color.Gray)
			{
			    foreach (var oPanel in GetPanels())
			    {
			        oPanel.ColorSchemeStyle = eDotNetBarStyle.Office2007;
			        oPanel.Style.ForeColor.Color = Color.DimGray;
			    }
			    foreach (var oLabel in GetLabels())
			    {
			        oLabel.Style.ForeColor.Color = Color.DimGray;
			    }
			}
			else if (oScheme.ColorSchemeBase == Color.Black)
			{
			    // The Black branch restyles the headers and labels, then overrides the header,
			    // container and page backgrounds.
			    foreach (var oPanel in GetPanels())
			    {
			        oPanel.ColorSchemeStyle = eDotNetBarStyle.Office2007;
			    }
			    foreach (var oLabel in GetLabels())
			    {
			        oLabel.Style.ForeColor.Color = oScheme.ColorScheme.BarCaptionText;
			        oLabel.BackColor = oScheme.ColorScheme.BarBackground;
                }

                // Both gradient stops of each header get this one RGB(61, 61, 61) fill, so the
                // headers draw flat instead of as a gradient.
                var backGroundColor = Color.FromArgb(61, 61, 61);
                flwHeaderPanel.BackColor = backGroundColor;

                pnlGettingStartedHeader.Style.BackColor1.Color = backGroundColor;
                pnlGettingStartedHeader.Style.BackColor2.Color = backGroundColor;
                pnlGettingStartedHeader.Style.ForeColor.Color = oScheme.ColorScheme.BarCaptionText;

                pnlRecentFilesHeader.Style.BackColor1.Color = backGroundColor;
                pnlRecentFilesHeader.Style.BackColor2.Color = backGroundColor;
                pnlRecentFilesHeader.Style.ForeColor.Color = oScheme.ColorScheme.BarCaptionText;

                pnlCopyright.Style.BackColor1.Color = backGroundColor;
                pnlCopyright.Style.BackColor2.Color = backGroundColor;
                pnlCopyright.Style.ForeColor.Color = oScheme.ColorScheme.BarCaptionText;

			    this.BackColor = oScheme.ColorScheme.BarBackground;

                pnlContainer.BackColor = oScheme.ColorScheme.BarBackground;
			}
		}

		#endregion

		/// <summary />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public MainForm Owner
		{
			get { return _oOwner; }
			set
			{
				// Assigning the owner it already has skips the recent-file reload.
				if (_oOwner != value)
				{
					_oOwner = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Refreshs/Redraws the control.
		/// </summary>
		public new void Refresh()
		{
			// Declared with new, so only callers using a StartupPage reference reach this; a call
			// through a Control reference runs the base Refresh instead.
			RefreshRecentFiles();
		}

		#region Implementation

		private void RefreshRecentFiles()
		{
			var files = new[]
				{
					recentFile1,
					recentFile2,
					recentFile3,
					recentFile4,
					recentFile5
				};

			var count = 0;

			// Relies on GetRecentFiles yielding at most five entries; a sixth would index past the
			// five-slot array.
			foreach (var recentFile in RecentFiles.GetRecentFiles())
			{
				files[count].Enabled = true;
				files[count].Text = recentFile;
				count++;
			}

			// Pads the unused slots: with two recent files, slots three to five are disabled and
			// show the empty-file resource text.
			while (count < 5)
			{
				files[count].Enabled = false;
				files[count].Text = Resources.EmptyRecentlyUsedFile;
				count++;
			}
		}

		private void WhatsNewStartItem_Click(object sender, EventArgs e)
		{
            // The help file path comes from the owner, and the topic id is passed as a string.
            Help.ShowHelp(this, _oOwner.GetHelpFilePath(), HelpNavigator.TopicId, Convert.ToString(5001));
		}

		private void HowDoIStartItem_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, _oOwner.GetHelpFilePath(), HelpNavigator.TopicId, Convert.ToString(5002));
		}

		private void CreateNewReportStartItem_Click(object sender, EventArgs e)
		{
			InvokeCommand("NewReport");
			// Reloads the slots so they reflect any change the command made to the recent-file
			// list.
			RefreshRecentFiles();
		}

		private void OpenReportStartItem_Click(object sender, EventArgs e)
		{
			InvokeCommand("Open");
			RefreshRecentFiles();
		}

		private void ConfigureDataSourcesStartItem_Click(object sender, EventArgs e)
		{
			InvokeCommand("DataSources");
		}

		private void InvokeCommand(string command)
		{
			InvokeCommand(command, null);
		}

		/// <summary>
		/// Catches every exception from the owner's command and reports it through the owner, so it
		/// does not escape the click handler.
		/// </summary>
		private void InvokeCommand(string command, object args)
		{
			try
			{
				_oOwner.InvokeCommand(command, args);
			}
			catch (Exception ex)
			{
				_oOwner.HandleException(ex);
			}
		}

		private void RecentFile_Click(object sender, EventArgs e)
		{
			// The clicked slot's Text is the file path that RefreshRecentFiles wrote into it.
			var control = (Control) sender;
			InvokeCommand("RecentFile", control.Text);
			RefreshRecentFiles();
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Unsubscribes whether or not disposing is true, before the managed cleanup and the
			// base call.
			SchemeManager.Active.ColorSchemeChanged -= Active_ColorSchemeChanged;

			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private DevComponents.DotNetBar.PanelEx pnlCopyright;
		private DevComponents.DotNetBar.PanelEx pnlRecentFilesHeader;
		private DevComponents.DotNetBar.PanelEx recentFile2;
		private DevComponents.DotNetBar.PanelEx recentFile3;
		private DevComponents.DotNetBar.PanelEx recentFile4;
		private DevComponents.DotNetBar.PanelEx recentFile5;
		private DevComponents.DotNetBar.PanelEx whatsNewStartItem;
		private DevComponents.DotNetBar.PanelEx howDoIStartItem;
		private DevComponents.DotNetBar.PanelEx createNewReportStartItem;
		private DevComponents.DotNetBar.PanelEx openReportStartItem;
		private DevComponents.DotNetBar.PanelEx configureDataSourcesStartItem;
		private DevComponents.DotNetBar.PanelEx recentFile1;
		private DevComponents.DotNetBar.PanelEx pnlWelcome;
		private System.Windows.Forms.FlowLayoutPanel flwHeaderPanel;
		private System.Windows.Forms.Label lblSage;
		private System.Windows.Forms.Label label1;
		private DevComponents.DotNetBar.PanelEx pnlGettingStartedHeader;
		private System.Windows.Forms.Panel pnlContainer;
		private System.Windows.Forms.Panel pnlPadding2;
		private System.Windows.Forms.Panel pnlPadding;
		private System.Windows.Forms.Panel pnlHeaderSpacer;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupPage));
            this.pnlCopyright = new DevComponents.DotNetBar.PanelEx();
            this.pnlRecentFilesHeader = new DevComponents.DotNetBar.PanelEx();
            this.recentFile2 = new DevComponents.DotNetBar.PanelEx();
            this.recentFile3 = new DevComponents.DotNetBar.PanelEx();
            this.recentFile4 = new DevComponents.DotNetBar.PanelEx();
            this.recentFile5 = new DevComponents.DotNetBar.PanelEx();
            this.whatsNewStartItem = new DevComponents.DotNetBar.PanelEx();
            this.howDoIStartItem = new DevComponents.DotNetBar.PanelEx();
            this.createNewReportStartItem = new DevComponents.DotNetBar.PanelEx();
            this.openReportStartItem = new DevComponents.DotNetBar.PanelEx();
            this.configureDataSourcesStartItem = new DevComponents.DotNetBar.PanelEx();
            this.recentFile1 = new DevComponents.DotNetBar.PanelEx();
            this.pnlWelcome = new DevComponents.DotNetBar.PanelEx();
            this.flwHeaderPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lblSage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlGettingStartedHeader = new DevComponents.DotNetBar.PanelEx();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.pnlPadding2 = new System.Windows.Forms.Panel();
            this.pnlPadding = new System.Windows.Forms.Panel();
            this.pnlHeaderSpacer = new System.Windows.Forms.Panel();
            this.flwHeaderPanel.SuspendLayout();
            this.pnlContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlCopyright
            // 
            resources.ApplyResources(this.pnlCopyright, "pnlCopyright");
            this.pnlCopyright.CanvasColor = System.Drawing.SystemColors.Control;
            this.pnlCopyright.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.pnlCopyright.Name = "pnlCopyright";
            this.pnlCopyright.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.pnlCopyright.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.pnlCopyright.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.pnlCopyright.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.pnlCopyright.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlCopyright.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.pnlCopyright.Style.GradientAngle = 90;
            this.pnlCopyright.Style.MarginLeft = 5;
            this.pnlCopyright.Style.MarginRight = 35;
            // 
            // pnlRecentFilesHeader
            // 
            this.pnlRecentFilesHeader.CanvasColor = System.Drawing.SystemColors.Control;
            this.pnlRecentFilesHeader.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            resources.ApplyResources(this.pnlRecentFilesHeader, "pnlRecentFilesHeader");
            this.pnlRecentFilesHeader.Name = "pnlRecentFilesHeader";
            this.pnlRecentFilesHeader.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.pnlRecentFilesHeader.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.pnlRecentFilesHeader.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.pnlRecentFilesHeader.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.pnlRecentFilesHeader.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlRecentFilesHeader.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.pnlRecentFilesHeader.Style.GradientAngle = 90;
            this.pnlRecentFilesHeader.Style.LineAlignment = System.Drawing.StringAlignment.Near;
            this.pnlRecentFilesHeader.Style.MarginLeft = 5;
            // 
            // recentFile2
            // 
            this.recentFile2.CanvasColor = System.Drawing.Color.Transparent;
            this.recentFile2.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.recentFile2, "recentFile2");
            this.recentFile2.Name = "recentFile2";
            this.recentFile2.Style.BackColor1.Alpha = 0;
            this.recentFile2.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.recentFile2.Style.BackColor2.Alpha = 0;
            this.recentFile2.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.recentFile2.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.recentFile2.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile2.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.recentFile2.Style.GradientAngle = 90;
            this.recentFile2.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile2.Click += new System.EventHandler(this.RecentFile_Click);
            // 
            // recentFile3
            // 
            this.recentFile3.CanvasColor = System.Drawing.Color.Transparent;
            this.recentFile3.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.recentFile3, "recentFile3");
            this.recentFile3.Name = "recentFile3";
            this.recentFile3.Style.BackColor1.Alpha = 0;
            this.recentFile3.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.recentFile3.Style.BackColor2.Alpha = 0;
            this.recentFile3.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.recentFile3.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.recentFile3.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile3.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.recentFile3.Style.GradientAngle = 90;
            this.recentFile3.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile3.Click += new System.EventHandler(this.RecentFile_Click);
            // 
            // recentFile4
            // 
            this.recentFile4.CanvasColor = System.Drawing.Color.Transparent;
            this.recentFile4.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.recentFile4, "recentFile4");
            this.recentFile4.Name = "recentFile4";
            this.recentFile4.Style.BackColor1.Alpha = 0;
            this.recentFile4.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.recentFile4.Style.BackColor2.Alpha = 0;
            this.recentFile4.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.recentFile4.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.recentFile4.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile4.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.recentFile4.Style.GradientAngle = 90;
            this.recentFile4.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile4.Click += new System.EventHandler(this.RecentFile_Click);
            // 
            // recentFile5
            // 
            this.recentFile5.CanvasColor = System.Drawing.Color.Transparent;
            this.recentFile5.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.recentFile5, "recentFile5");
            this.recentFile5.Name = "recentFile5";
            this.recentFile5.Style.BackColor1.Alpha = 0;
            this.recentFile5.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.recentFile5.Style.BackColor2.Alpha = 0;
            this.recentFile5.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.recentFile5.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.recentFile5.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile5.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.recentFile5.Style.GradientAngle = 90;
            this.recentFile5.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile5.Click += new System.EventHandler(this.RecentFile_Click);
            // 
            // whatsNewStartItem
            // 
            this.whatsNewStartItem.CanvasColor = System.Drawing.Color.Transparent;
            this.whatsNewStartItem.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.whatsNewStartItem, "whatsNewStartItem");
            this.whatsNewStartItem.Name = "whatsNewStartItem";
            this.whatsNewStartItem.Style.BackColor1.Alpha = 0;
            this.whatsNewStartItem.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.whatsNewStartItem.Style.BackColor2.Alpha = 0;
            this.whatsNewStartItem.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.whatsNewStartItem.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.whatsNewStartItem.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.whatsNewStartItem.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.whatsNewStartItem.Style.GradientAngle = 90;
            this.whatsNewStartItem.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.whatsNewStartItem.Click += new System.EventHandler(this.WhatsNewStartItem_Click);
            // 
            // howDoIStartItem
            // 
            this.howDoIStartItem.CanvasColor = System.Drawing.Color.Transparent;
            this.howDoIStartItem.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.howDoIStartItem, "howDoIStartItem");
            this.howDoIStartItem.Name = "howDoIStartItem";
            this.howDoIStartItem.Style.BackColor1.Alpha = 0;
            this.howDoIStartItem.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.howDoIStartItem.Style.BackColor2.Alpha = 0;
            this.howDoIStartItem.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.howDoIStartItem.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.howDoIStartItem.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.howDoIStartItem.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.howDoIStartItem.Style.GradientAngle = 90;
            this.howDoIStartItem.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.howDoIStartItem.Click += new System.EventHandler(this.HowDoIStartItem_Click);
            // 
            // createNewReportStartItem
            // 
            this.createNewReportStartItem.CanvasColor = System.Drawing.Color.Transparent;
            this.createNewReportStartItem.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.createNewReportStartItem, "createNewReportStartItem");
            this.createNewReportStartItem.Name = "createNewReportStartItem";
            this.createNewReportStartItem.Style.BackColor1.Alpha = 0;
            this.createNewReportStartItem.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.createNewReportStartItem.Style.BackColor2.Alpha = 0;
            this.createNewReportStartItem.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.createNewReportStartItem.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.createNewReportStartItem.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.createNewReportStartItem.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.createNewReportStartItem.Style.GradientAngle = 90;
            this.createNewReportStartItem.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.createNewReportStartItem.Click += new System.EventHandler(this.CreateNewReportStartItem_Click);
            // 
            // openReportStartItem
            // 
            this.openReportStartItem.CanvasColor = System.Drawing.Color.Transparent;
            this.openReportStartItem.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.openReportStartItem, "openReportStartItem");
            this.openReportStartItem.Name = "openReportStartItem";
            this.openReportStartItem.Style.BackColor1.Alpha = 0;
            this.openReportStartItem.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.openReportStartItem.Style.BackColor2.Alpha = 0;
            this.openReportStartItem.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.openReportStartItem.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.openReportStartItem.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openReportStartItem.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.openReportStartItem.Style.GradientAngle = 90;
            this.openReportStartItem.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openReportStartItem.Click += new System.EventHandler(this.OpenReportStartItem_Click);
            // 
            // configureDataSourcesStartItem
            // 
            this.configureDataSourcesStartItem.CanvasColor = System.Drawing.Color.Transparent;
            this.configureDataSourcesStartItem.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.configureDataSourcesStartItem, "configureDataSourcesStartItem");
            this.configureDataSourcesStartItem.Name = "configureDataSourcesStartItem";
            this.configureDataSourcesStartItem.Style.BackColor1.Alpha = 0;
            this.configureDataSourcesStartItem.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.configureDataSourcesStartItem.Style.BackColor2.Alpha = 0;
            this.configureDataSourcesStartItem.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.configureDataSourcesStartItem.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.configureDataSourcesStartItem.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.configureDataSourcesStartItem.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.configureDataSourcesStartItem.Style.GradientAngle = 90;
            this.configureDataSourcesStartItem.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.configureDataSourcesStartItem.Click += new System.EventHandler(this.ConfigureDataSourcesStartItem_Click);
            // 
            // recentFile1
            // 
            this.recentFile1.CanvasColor = System.Drawing.Color.Transparent;
            this.recentFile1.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.recentFile1, "recentFile1");
            this.recentFile1.Name = "recentFile1";
            this.recentFile1.Style.BackColor1.Alpha = 0;
            this.recentFile1.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.recentFile1.Style.BackColor2.Alpha = 0;
            this.recentFile1.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.recentFile1.Style.BackgroundImageAlpha = ((byte)(0));
            this.recentFile1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.recentFile1.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile1.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.recentFile1.Style.GradientAngle = 90;
            this.recentFile1.StyleMouseOver.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.recentFile1.Click += new System.EventHandler(this.RecentFile_Click);
            // 
            // pnlWelcome
            // 
            this.pnlWelcome.CanvasColor = System.Drawing.Color.Transparent;
            this.pnlWelcome.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.pnlWelcome, "pnlWelcome");
            this.pnlWelcome.Name = "pnlWelcome";
            this.pnlWelcome.Style.BackColor1.Alpha = 0;
            this.pnlWelcome.Style.BackColor1.Color = System.Drawing.Color.Transparent;
            this.pnlWelcome.Style.BackColor2.Alpha = 0;
            this.pnlWelcome.Style.BackColor2.Color = System.Drawing.Color.Transparent;
            this.pnlWelcome.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.pnlWelcome.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlWelcome.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.pnlWelcome.Style.GradientAngle = 90;
            // 
            // flwHeaderPanel
            // 
            this.flwHeaderPanel.BackColor = System.Drawing.Color.LightGray;
            this.flwHeaderPanel.Controls.Add(this.lblSage);
            this.flwHeaderPanel.Controls.Add(this.label1);
            resources.ApplyResources(this.flwHeaderPanel, "flwHeaderPanel");
            this.flwHeaderPanel.Name = "flwHeaderPanel";
            // 
            // lblSage
            // 
            resources.ApplyResources(this.lblSage, "lblSage");
            this.lblSage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(110)))), ((int)(((byte)(44)))));
            this.lblSage.Name = "lblSage";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(110)))), ((int)(((byte)(44)))));
            this.label1.Name = "label1";
            // 
            // pnlGettingStartedHeader
            // 
            this.pnlGettingStartedHeader.CanvasColor = System.Drawing.SystemColors.Control;
            this.pnlGettingStartedHeader.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            resources.ApplyResources(this.pnlGettingStartedHeader, "pnlGettingStartedHeader");
            this.pnlGettingStartedHeader.Name = "pnlGettingStartedHeader";
            this.pnlGettingStartedHeader.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.pnlGettingStartedHeader.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.pnlGettingStartedHeader.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.pnlGettingStartedHeader.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.pnlGettingStartedHeader.Style.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlGettingStartedHeader.Style.ForeColor.Color = System.Drawing.Color.SteelBlue;
            this.pnlGettingStartedHeader.Style.GradientAngle = 90;
            this.pnlGettingStartedHeader.Style.LineAlignment = System.Drawing.StringAlignment.Near;
            this.pnlGettingStartedHeader.Style.MarginLeft = 5;
            // 
            // pnlContainer
            // 
            resources.ApplyResources(this.pnlContainer, "pnlContainer");
            this.pnlContainer.Controls.Add(this.recentFile5);
            this.pnlContainer.Controls.Add(this.recentFile4);
            this.pnlContainer.Controls.Add(this.recentFile3);
            this.pnlContainer.Controls.Add(this.recentFile2);
            this.pnlContainer.Controls.Add(this.recentFile1);
            this.pnlContainer.Controls.Add(this.pnlRecentFilesHeader);
            this.pnlContainer.Controls.Add(this.pnlPadding2);
            this.pnlContainer.Controls.Add(this.configureDataSourcesStartItem);
            this.pnlContainer.Controls.Add(this.openReportStartItem);
            this.pnlContainer.Controls.Add(this.createNewReportStartItem);
            this.pnlContainer.Controls.Add(this.howDoIStartItem);
            this.pnlContainer.Controls.Add(this.whatsNewStartItem);
            this.pnlContainer.Controls.Add(this.pnlWelcome);
            this.pnlContainer.Controls.Add(this.pnlGettingStartedHeader);
            this.pnlContainer.Controls.Add(this.pnlPadding);
            this.pnlContainer.Name = "pnlContainer";
            // 
            // pnlPadding2
            // 
            resources.ApplyResources(this.pnlPadding2, "pnlPadding2");
            this.pnlPadding2.Name = "pnlPadding2";
            // 
            // pnlPadding
            // 
            resources.ApplyResources(this.pnlPadding, "pnlPadding");
            this.pnlPadding.Name = "pnlPadding";
            // 
            // pnlHeaderSpacer
            // 
            resources.ApplyResources(this.pnlHeaderSpacer, "pnlHeaderSpacer");
            this.pnlHeaderSpacer.Name = "pnlHeaderSpacer";
            // 
            // StartupPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.flwHeaderPanel);
            this.Controls.Add(this.pnlHeaderSpacer);
            this.Controls.Add(this.pnlContainer);
            this.Controls.Add(this.pnlCopyright);
            this.Name = "StartupPage";
            this.flwHeaderPanel.ResumeLayout(false);
            this.pnlContainer.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion
	}
}
