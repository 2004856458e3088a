/*
 * Starts the desktop designer through Program.Start and checks the resulting MainForm. The tests
 * cover the start page and bars, the one-time data-source prompt, saved window bounds, exit with
 * two windows, report lock files, localized menus and live colour schemes. The helpers come from
 * DesignerTest: Answer runs an action and replies to the dialog it raises with the callback's
 * result, and Dialogs collects the dialog texts shown. Several tests change static state such as
 * SchemeManager.Active, Folders.SBDFolder and the thread UI culture, and each one restores it in a
 * finally block.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BririNo;
using DevComponents.DotNetBar;
using Sage.Reporting.Engine.UserInterface;
using Sage.UI;
using Xunit;
using Resources = BririNo.Properties.Resources;
using Timer = System.Windows.Forms.Timer;

namespace Report.Tests
{
    public class StartTests : DesignerTest
    {
        [Fact]
        public void OpensOnTheStartPageWithMenusStatusBarAndExplorer()
        {
            // With no arguments no report opens, so the start page shows in place of the design
            // surface.
            MainForm form = Program.Start(new string[0]);

            Assert.EndsWith(Resources.ProgramName, form.Text);
            Assert.True(Get<StartupPage>(form, "startupPage").Visible);
            Assert.False(Get<DesignSurface>(form, "designSurface").Visible);
            DotNetBarManager bars = Get<DotNetBarManager>(form, "dotNetBarManager");
            Assert.True(bars.Bars["mainMenu"].Visible && bars.Bars["StatusBar"].Visible && bars.Bars["FileExplorer"].Visible);
            // The Edit item is hidden while only the start page is showing.
            Assert.False(bars.GetItem("Edit").Visible);
            // The explorer must sit as the first child of the first control docked on the left.
            Assert.Same(form.fileExplorer, Get<DockSite>(form, "barLeftDockSite").Controls[0].Controls[0]);
            PanelEx recent = Get<PanelEx>(Get<StartupPage>(form, "startupPage"), "recentFile1");
            // With no recent files, the first entry is disabled and shows the empty-list text.
            Assert.False(recent.Enabled);
            Assert.Equal(Resources.EmptyRecentlyUsedFile, recent.Text);
        }

        [Fact]
        public void AsksForTheDataSourceOnceAndKeepsTheChoice()
        {
            // Two sources make the program ask which one to use.
            WriteSources("<dataSource name=\"A\" type=\"Sage.Query.Engine.Model.DataProvider.FolderDataProvider\" configuration=\"Reports\" />" +
                "<dataSource name=\"B\" type=\"Sage.Query.Engine.Model.DataProvider.FolderDataProvider\" configuration=\"Reports\" />");

            MainForm first = Answer(() => Program.Start(new string[0]), dialog =>
            {
                // Index 1 is "B".
                dialog.Controls.OfType<CheckedListBox>().Single().SetItemChecked(1, true);
                return DialogResult.OK;
            });
            Assert.Equal("B", first.fileExplorer.DataProvider);
            WindowTrackerForm.Active.Close(first);

            // The choice must persist: Dialogs still holds only the first prompt, and the explorer
            // keeps "B".
            MainForm second = Program.Start(new string[0]);
            Assert.Single(Dialogs);
            Assert.Equal("B", second.fileExplorer.DataProvider);
        }

        [Fact]
        public void ExitClosesTheProgramAndTheNextStartRestoresTheWindow()
        {
            MainForm form = Program.Start(new string[0]);
            // The bounds are set before Exit so that closing can save them for the next start.
            form.Bounds = new Rectangle(120, 80, 700, 500);

            form.InvokeCommand(MainForm.Commands.Exit, null);

            Assert.Empty(WindowTrackerForm.Active.Forms);
            MainForm next = Program.Start(new string[0]);
            Assert.Equal(new Point(120, 80), next.Location);
            Assert.Equal(new Size(700, 500), next.Size);

            // A shared folder that can't be created gives no path, not one in the working folder.
            string shared = Sage.Utils.Folders.SBDFolder;
            Sage.Utils.Folders.SBDFolder = Path.Combine(Folder, "DataSources.xml", "Shared");
            try
            {
                Assert.Equal(string.Empty, Sage.Utils.Folders.GetSageDesktopFolder(Path.GetFileName(Folder)));
                // GetFileName(Folder) is a bare relative name, so a fallback path would create it
                // in the working folder; this asserts that it does not.
                Assert.False(Directory.Exists(Path.GetFileName(Folder)));
            }
            finally
            {
                Sage.Utils.Folders.SBDFolder = shared;
            }
        }

        [Fact]
        public void ExitFromTheFirstOfTwoWindowsAfterADialogEndsTheLoop()
        {
            MainForm first = Program.Start(new[] { "-F" + WriteReport("One.rpx") });
            // RecentFile with a second report must open a new window, not reuse the first one.
            Assert.NotSame(first, first.InvokeCommand(MainForm.Commands.RecentFile, WriteReport("Two.rpx")));
            bool timedOut = false;
            // The job fires once after 100 ms, and the guard ends the loop after 20 s and flags a
            // hang so the test fails instead of blocking.
            using (Timer job = new Timer { Interval = 100 }, guard = new Timer { Interval = 20000 })
            {
                job.Tick += (s, e) =>
                {
                    // The job stops first because the About dialog runs a modal loop in which this
                    // timer could tick again.
                    job.Stop();
                    Answer(() => { Click(first, "About"); return 0; }, d => DialogResult.OK);
                    // Exit from the first window, after a dialog has closed, must end Run even
                    // though the second window is still open.
                    Click(first, MainForm.Commands.Exit);
                };
                guard.Tick += (s, e) => { timedOut = true; Application.ExitThread(); };
                job.Start();
                guard.Start();
                WindowTrackerForm.Active.Run();
            }

            Assert.False(timedOut);
            // Only the About dialog may have been recorded.
            Assert.Single(Dialogs);
            Assert.Empty(WindowTrackerForm.Active.Forms);
        }

        [Fact]
        public void RefusesAReportThatAnotherUserHolds()
        {
            string report = WriteReport("Held.rpx");
            // The lock file next to the report holds the holder's user name.
            File.WriteAllText(report + ".lock", "alice");

            MainForm form = Answer(() => Program.Start(new[] { "-F" + report }), dialog => DialogResult.OK);

            // The error names the holder, and the report stays closed.
            Assert.Equal(string.Format(Resources.ErrorFileLockedByUser, "alice"), Dialogs.Single());
            Assert.False(Get<DesignSurface>(form, "designSurface").Visible);
            // An empty lock file gives the unknown-user text, and no lock file gives an empty
            // string.
            File.WriteAllText(report + ".lock", "");
            Assert.Equal(Resources.UnknownUserName, WindowTrackerForm.Active.GetLockingUserName(report));
            File.Delete(report + ".lock");
            Assert.Equal(string.Empty, WindowTrackerForm.Active.GetLockingUserName(report));
        }

        [Fact]
        public void ShowsSpanishMenusUnderTheSpanishCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            // The culture is set before Start so the menus load their Spanish resources, and it is
            // restored afterwards because it stays on the test thread.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
            try
            {
                MainForm form = Program.Start(new string[0]);
                Assert.Equal("&Archivo", Get<DotNetBarManager>(form, "dotNetBarManager").GetItem("File").Text);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void TheStartPageTakesTheBlackSchemeAndFollowsChanges()
        {
            MainForm form = Program.Start(new string[0]);
            StartupPage page = Get<StartupPage>(form, "startupPage");
            Color before = page.BackColor;
            try
            {
                // Changing the scheme base must recolour the already open start page and form.
                SchemeManager.Active.ColorSchemeBase = Color.Black;
                Assert.Equal(SchemeManager.Active.ColorScheme.BarBackground, page.BackColor);
                Assert.Equal(SchemeManager.Active.ColorScheme.BarBackground, form.BackColor);
            }
            finally
            {
                SchemeManager.Active.ColorSchemeBase = Color.Blue;
            }
            Assert.NotEqual(before, SchemeManager.Active.ColorScheme.BarBackground);
        }
    }
}
