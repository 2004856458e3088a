using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BririNo
{
    /// <summary>
    /// The start: one copy runs at a time; a second copy hands its arguments to the running one.
    /// The first window shows the start page, or the report the command line names, and the
    /// program runs until the last window closes.
    /// </summary>
    internal static class Program
    {
        private static Form _splashForm;

        [STAThread]
        private static void Main(string[] args)
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, MainForm.ProgramID, out createdNew))
            {
                if (!createdNew)
                {
                    MainForm.SendMessageToRunning(args);
                    return;
                }

                Application.EnableVisualStyles();
                ShowSplashForm();

                if (Start(args) != null)
                {
                    WindowTrackerForm.Active.Run();
                }
            }
        }

        /// <summary>
        /// Makes the first window, lets the user choose data sources and applies the command line.
        /// Returns null when the program has nothing left to show.
        /// </summary>
        internal static MainForm Start(string[] args)
        {
            MainForm form = WindowTrackerForm.Active.CreateForm();
            form.ShowDataProviderSelection(args);
            try
            {
                if (!form.ProcessCommandLine(args))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                form.HandleException(ex);
            }

            if (!form.IsDisposed && !form.Visible)
            {
                form.Show();
            }
            return WindowTrackerForm.Active.Forms.Count > 0 ? form : null;
        }

        private static void ShowSplashForm()
        {
            Bitmap image = Properties.Resources.splashscreen_RD_graphic;
            _splashForm = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ShowInTaskbar = false,
                BackgroundImage = image,
                ClientSize = image.Size,
                Text = Properties.Resources.ProgramName
            };
            _splashForm.Show();
            _splashForm.Refresh();
        }

        internal static void HideSplashForm()
        {
            if (_splashForm != null)
            {
                _splashForm.Close();
                _splashForm = null;
            }
        }
    }
}
