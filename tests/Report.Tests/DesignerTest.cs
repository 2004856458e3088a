/*
 * Base fixture for the designer tests. Each test gets its own temporary folder holding a Reports
 * subfolder and a data-sources file that names one folder provider. The per-user data folder and
 * the program's registry key are removed first, so that no recent files or settings carry over
 * from earlier runs. Helpers read private fields of the main window through reflection to click
 * menu items and to reach the design surface. Dispose closes every tracked window, answering No to
 * any prompt, then drops the current data-source registry and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BririNo;
using DevComponents.DotNetBar;
using Microsoft.Win32;
using Sage.Query.Engine;

namespace Report.Tests
{
    /// <summary>
    /// A data-sources file in a fresh folder, clean user settings, and the program's windows
    /// closed afterwards. Answer() replies to the modal dialogs that a job opens.
    /// </summary>
    public abstract class DesignerTest : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps apart the folders of tests that run at the same time.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "DesignerTest-" + Guid.NewGuid().ToString("N"));
        protected readonly List<string> Dialogs = new List<string>();

        protected DesignerTest()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "Reports"));
            WriteSources("<dataSource name=\"Reports\" type=\"Sage.Query.Engine.Model.DataProvider.FolderDataProvider\" configuration=\"Reports\" />");
            string userData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sage");
            if (Directory.Exists(userData))
            {
                Directory.Delete(userData, true);
            }
            Registry.CurrentUser.DeleteSubKeyTree(MainForm.RegistryKeyRoot, false);
        }

        protected void WriteSources(string sources)
        {
            File.WriteAllText(Path.Combine(Folder, "DataSources.xml"), "<dataSources>" + sources + "</dataSources>");
            // Every call replaces DataSourceRegistry.Current at once, so a test that calls this
            // after start-up changes the sources that the program then reads.
            DataSourceRegistry.Current = new DataSourceRegistry(Path.Combine(Folder, "DataSources.xml"));
        }

        protected string WriteReport(string name, string body = "<section name=\"Detail\" height=\"2\" />")
        {
            string path = Path.Combine(Folder, "Reports", name);
            // The report's name is the file name without its extension, so Sales.rpx gets the name
            // Sales.
            File.WriteAllText(path, "<report name=\"" + Path.GetFileNameWithoutExtension(name) + "\">" + body + "</report>");
            return path;
        }

        /// <summary>Runs the job; each modal dialog it opens is recorded and closed with answer's result.</summary>
        protected T Answer<T>(Func<T> job, Func<Form, DialogResult> answer)
        {
            HashSet<Form> seen = new HashSet<Form>();
            // A Windows Forms Timer ticks on this thread's message loop, and that loop keeps
            // running while a modal dialog is open, so a tick can find the dialog that job is
            // blocked on.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // seen.Add returns false for a form that was already handled, so each dialog
                    // is answered once even if it stays open across ticks; ToList takes a copy
                    // before the answers close forms.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
                    {
                        // When the dialog's type has a private msgbox_text field, its value is
                        // recorded; otherwise the window title is.
                        FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        Dialogs.Add(text == null ? dialog.Text : (string)text.GetValue(dialog));
                        // Setting DialogResult on a modal form closes it and makes its ShowDialog
                        // call return that value.
                        dialog.DialogResult = answer(dialog);
                    }
                };
                timer.Start();
                return job();
            }
        }

        /// <summary>Clicks the menu or status-bar item as a user would.</summary>
        protected static void Click(MainForm form, string item)
        {
            // BaseItem keeps its ToolStripItem in the non-public Strip property, which is read by
            // reflection so that PerformClick runs the same handlers as a user's click.
            BaseItem menuItem = Get<DotNetBarManager>(form, "dotNetBarManager").GetItem(item, true);
            ((ToolStripItem)typeof(BaseItem).GetProperty("Strip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menuItem)).PerformClick();
        }

        protected static Sage.Reporting.Engine.UserInterface.DesignSurface Surface(MainForm form)
        {
            return Get<Sage.Reporting.Engine.UserInterface.DesignSurface>(form, "designSurface");
        }

        protected static BaseItem Item(MainForm form, string name)
        {
            return Get<DotNetBarManager>(form, "dotNetBarManager").GetItem(name, true);
        }

        protected static T Get<T>(object target, string field)
        {
            // Both public and non-public instance fields are searched; a misspelt name makes
            // GetField return null, and the call then throws NullReferenceException.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public void Dispose()
        {
            // ToArray takes a copy because closing a window may remove it from Forms while the
            // loop runs.
            foreach (MainForm form in WindowTrackerForm.Active.Forms.ToArray())
            {
                // No answers any save prompt, so changes made by a test are never written back
                // when its windows close.
                Answer(() => { WindowTrackerForm.Active.Close(form); return 0; }, d => DialogResult.No);
                form.Dispose();
            }
            WindowTrackerForm.Active.Forms.Clear();
            DataSourceRegistry.Current = null;
            Directory.Delete(Folder, true);
        }
    }
}
