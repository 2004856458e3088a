using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Sage.Reporting.Engine;

namespace BririNo
{
    /// <summary>
    /// Keeps the program's windows and the report file each one holds. A window holding a writable
    /// report locks it with a file beside the report ("report.lock") naming the user; other users
    /// are then refused that report. The program ends when the last window closes.
    /// </summary>
    internal class WindowTrackerForm
    {
        private static WindowTrackerForm _active;
        private readonly List<MainForm> _forms = new List<MainForm>();
        private readonly Dictionary<MainForm, IReportFile> _files = new Dictionary<MainForm, IReportFile>();
        private readonly Dictionary<MainForm, FileStream> _locks = new Dictionary<MainForm, FileStream>();
        private bool _running;

        public static WindowTrackerForm Active
        {
            get { return _active ?? (_active = new WindowTrackerForm()); }
        }

        public List<MainForm> Forms
        {
            get { return _forms; }
        }

        /// <summary>
        /// Runs the message loop until the last window closes. Application.MessageLoop can't tell,
        /// because Mono reports false once a modal dialog has run.
        /// </summary>
        public void Run()
        {
            _running = true;
            Application.Run();
            _running = false;
        }

        public MainForm CreateForm()
        {
            MainForm form = new MainForm();
            _forms.Add(form);
            form.FilenameChanged += Form_FilenameChanged;
            form.FormClosed += (sender, e) => Forget(form);
            return form;
        }

        public void Close(MainForm form)
        {
            if (form.IsHandleCreated)
            {
                form.Close();
            }
            else
            {
                Forget(form);
                form.Dispose();
            }
        }

        /// <summary>The window already holding that report, or null.</summary>
        public MainForm GetExistingForm(IReportFile reportFile)
        {
            foreach (KeyValuePair<MainForm, IReportFile> held in _files)
            {
                if (string.Equals(held.Value.GetFullFileName(), reportFile.GetFullFileName(), StringComparison.OrdinalIgnoreCase))
                {
                    return held.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// The other user whose lock holds the report, UnknownUserName when the lock can't be
        /// read, or empty when nobody else holds it.
        /// </summary>
        public string GetLockingUserName(string fullFileName)
        {
            string lockFile = GetLockFileName(fullFileName);
            if (!File.Exists(lockFile))
            {
                return string.Empty;
            }
            try
            {
                string userName = File.ReadAllText(lockFile).Trim();
                if (userName.Length == 0)
                {
                    return Properties.Resources.UnknownUserName;
                }
                return userName == Environment.UserName ? string.Empty : userName;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return Properties.Resources.UnknownUserName;
            }
        }

        private static string GetLockFileName(string fullFileName)
        {
            return fullFileName + ".lock";
        }

        private void Form_FilenameChanged(object sender, MainForm.FilenameChangedEventArgs e)
        {
            MainForm form = (MainForm)sender;
            Release(form);
            if (e.ReportFileInstance == null || string.IsNullOrEmpty(e.Filename))
            {
                return;
            }
            _files[form] = e.ReportFileInstance;
            if (!e.IsReadOnlyFile && e.ReportFileInstance.CanLock())
            {
                try
                {
                    FileStream stream = new FileStream(GetLockFileName(e.ReportFileInstance.GetFullFileName()), FileMode.Create, FileAccess.Write, FileShare.Read);
                    byte[] userName = System.Text.Encoding.UTF8.GetBytes(Environment.UserName);
                    stream.Write(userName, 0, userName.Length);
                    stream.Flush();
                    _locks[form] = stream;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private void Release(MainForm form)
        {
            _files.Remove(form);
            FileStream stream;
            if (_locks.TryGetValue(form, out stream))
            {
                _locks.Remove(form);
                stream.Dispose();
                File.Delete(stream.Name);
            }
        }

        private void Forget(MainForm form)
        {
            Release(form);
            if (_forms.Remove(form) && _forms.Count == 0 && _running)
            {
                Application.ExitThread();
            }
        }
    }
}
