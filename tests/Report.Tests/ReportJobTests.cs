/*
 * Runs the main report jobs, namely open, new, wizard, save, preview, print, close and delete,
 * through command-line switches, menu commands and the explorer's buttons. Afterwards the tests
 * check window titles, the recent-files list, window counts and status-bar items. Each test writes
 * its reports into the base class's Reports folder, which the default data source lists, so the
 * explorer shows them at the top level of its tree. Prompts are answered through Answer, and
 * counting Dialogs confirms how many prompts a job raised.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BririNo;
using DevComponents.DotNetBar;
using Sage.Reporting.Engine;
using Sage.Reporting.Engine.UserInterface;
using Sage.UI;
using Xunit;
using Resources = BririNo.Properties.Resources;

namespace Report.Tests
{
    public class ReportJobTests : DesignerTest
    {
        /// <summary>
        /// Selects the top-level node with the given text and presses the named explorer button;
        /// Single throws if no node or more than one node matches, so the report must sit directly
        /// in the source's folder.
        /// </summary>
        private static void ClickExplorer(MainForm form, string file, string button)
        {
            TreeView tree = form.fileExplorer.Controls.OfType<TreeView>().Single();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == file);
            form.fileExplorer.Controls.OfType<ToolStrip>().Single().Items[button].PerformClick();
        }

        [Fact]
        public void OpenShowsTheReportInDesignModeAndJoinsTheRecentList()
        {
            string report = WriteReport("Sales.rpx");

            MainForm form = Program.Start(new[] { "-F" + report });

            Assert.True(Surface(form).Visible);
            // The expected title is the file name, then the report name in quotes, then the
            // program name.
            Assert.Equal("Sales.rpx - \"Sales\" - " + Resources.ProgramName, form.Text);
            Assert.Equal(report, RecentFiles.GetRecentFiles().First());
            Assert.Equal(report, Item(form, "RecentFiles").SubItems[0].Text);
            // Opening the same file again through the recent list must not add a second window.
            form.InvokeCommand(MainForm.Commands.RecentFile, report);
            Assert.Single(WindowTrackerForm.Active.Forms);
        }

        [Fact]
        public void OpenRefusesAMissingFileImportsOldFilesAndMarksReadOnlyOnes()
        {
            // A missing file shows the FileNotFoundException message as the only dialog and leaves
            // the design surface hidden.
            MainForm form = Answer(() => Program.Start(new[] { "-F" + Path.Combine(Folder, "Reports", "None.rpx") }), d => DialogResult.OK);
            Assert.Equal(new FileNotFoundException().Message, Dialogs.Single());
            Assert.False(Surface(form).Visible);

            string old = Path.Combine(Folder, "Reports", "Old.rdf");
            // An .rdf file written as key=value lines is imported, so it opens under its Report
            // name and counts as modified until it is saved.
            File.WriteAllText(old, "Report=Old one\nSection=Detail,1.5");
            form.InvokeCommand(MainForm.Commands.Open, old);
            Assert.Equal("Old one", Surface(form).Report.Name);
            Assert.True(Surface(form).Modified);

            string locked = WriteReport("Locked.rpx");
            File.SetAttributes(locked, FileAttributes.ReadOnly);
            // The prompt for the read-only file is answered No, and the test expects a second
            // window whose status bar shows the locked item.
            MainForm other = Answer(() => (MainForm)form.InvokeCommand(MainForm.Commands.RecentFile, locked), d => DialogResult.No);
            Assert.NotSame(form, other);
            Assert.True(Item(other, MainForm.Commands.StatusLocked).Visible);
        }

        [Fact]
        public void OpenShowsABatchFileInItsEditor()
        {
            string batch = Path.Combine(Folder, "Reports", "Month.rbx");
            // A batch file lists one report a line; its two lines should become two items in the
            // editor while the design surface stays hidden.
            File.WriteAllText(batch, "Sales.rpx\nStock.rpx\n");
            MainForm form = Program.Start(new string[0]);

            form.InvokeCommand(MainForm.Commands.Open, batch);

            BatchReportEditorForm editor = Application.OpenForms.OfType<BatchReportEditorForm>().Single();
            Assert.Equal(2, editor.Controls.OfType<ListBox>().Single().Items.Count);
            editor.Close();
            Assert.False(Surface(form).Visible);
        }

        [Fact]
        public void NewReusesTheStartPageWindowAndOpensAnotherBesideASavedReport()
        {
            MainForm form = Program.Start(new string[0]);
            // Cancel on the new-report dialog leaves the window on its start page; OK then puts a
            // report named New report into that same window.
            Answer(() => { Click(form, MainForm.Commands.NewReport); return 0; }, d => DialogResult.Cancel);
            Assert.False(Surface(form).Visible);

            Answer(() => { Click(form, MainForm.Commands.NewReport); return 0; }, d => DialogResult.OK);
            Assert.True(Surface(form).Visible);
            Assert.Equal("New report", Surface(form).Report.Name);

            // Once a window holds a saved report, New opens another window instead of replacing
            // it, which makes three windows; a cancelled New adds none.
            MainForm saved = (MainForm)form.InvokeCommand(MainForm.Commands.RecentFile, WriteReport("Saved.rpx"));
            Answer(() => { Click(saved, MainForm.Commands.NewReport); return 0; }, d => DialogResult.OK);
            Assert.Equal(3, WindowTrackerForm.Active.Forms.Count);
            Assert.Equal("Saved", Surface(saved).Report.Name);
            Answer(() => { Click(saved, MainForm.Commands.NewReport); return 0; }, d => DialogResult.Cancel);
            Assert.Equal(3, WindowTrackerForm.Active.Forms.Count);
            // Each of the four New clicks raised exactly one dialog.
            Assert.Equal(4, Dialogs.Count);
        }

        [Fact]
        public void WizardSwitchCreatesAReportAndACancelEndsTheStart()
        {
            // Cancelling the wizard that -W opens makes Start return null; -W2,5 passes group 2
            // and type 5, which the dialog's only label should show.
            Assert.Null(Answer(() => Program.Start(new[] { "-W2,5" }), d => DialogResult.Cancel));
            MainForm form = Answer(() => Program.Start(new[] { "-W2,5" }), d =>
            {
                Dialogs.Add(d.Controls.OfType<Label>().Single().Text);
                return DialogResult.OK;
            });
            Assert.Contains("Group 2, type 5", Dialogs);
            Assert.Equal("New report", Surface(form).Report.Name);
            Assert.True(Surface(form).Visible);
        }

        [Fact]
        public void SaveAndSaveAllWriteTheEngineFormat()
        {
            string report = WriteReport("Plain.rpx"), other = WriteReport("Other.rpx");
            MainForm form = Program.Start(new[] { "-F" + report });

            Click(form, MainForm.Commands.Save);
            // Saving rewrites the short test file in the engine's full format, which adds
            // attributes such as suppressPrinting and units.
            Assert.Contains("suppressPrinting=\"false\"", File.ReadAllText(report));

            form.InvokeCommand(MainForm.Commands.RecentFile, other);
            Click(form, "SaveAll");
            Assert.Contains("units=\"in\"", File.ReadAllText(other));
            // The report opened last comes first in the recent-files list.
            Assert.Equal(new[] { other, report }, RecentFiles.GetRecentFiles());
        }

        [Fact]
        public void PreviewRendersPagesAndHidesDesignCommands()
        {
            // A detail section 25 in high is expected to render as three pages.
            string report = WriteReport("Long.rpx", "<section name=\"Detail\" height=\"25\" />");
            MainForm form = Program.Start(new[] { "-F" + report });
            bool viewEnabledWhileRendering = true;
            // The &= keeps the flag false once any state change finds the View item disabled, so
            // the assert below shows that View was off at some point while pages rendered.
            Surface(form).ExecutionEngineStateChanged += (s, e) => viewEnabledWhileRendering &= Item(form, MainForm.Commands.View).Enabled;

            Click(form, MainForm.Commands.Preview);

            Assert.StartsWith(Resources.PreviewTitle + " -  Long.rpx", form.Text);
            Assert.Equal(string.Format(Resources.PageNofM, 1, 3), Item(form, MainForm.Commands.StatusPageLabel).Text);
            Assert.False(Item(form, MainForm.Commands.Edit).Visible);
            Assert.False(viewEnabledWhileRendering);
            Assert.True(Item(form, MainForm.Commands.View).Enabled);
            // The total section height is formatted to two decimals with its unit, so 25 becomes
            // 25.00 in.
            Assert.Equal("25.00 in", Item(form, MainForm.Commands.StatusTotalSectionHeight).Text);

            Click(form, MainForm.Commands.Designer);
            Assert.True(Item(form, MainForm.Commands.Edit).Visible);

            // Closing from the preview saves a layout; the next report still gets its menus.
            Click(form, MainForm.Commands.Preview);
            Click(form, MainForm.Commands.Close);
            form.InvokeCommand(MainForm.Commands.RecentFile, report);
            // The Edit menu must come back for the report that is opened after the close.
            Assert.True(Item(form, MainForm.Commands.Edit).Visible);
        }

        [Fact]
        public void PrintWritesThePagesOfTheReportThatThePrintSwitchOpensOrTheExplorerSelects()
        {
            // The test expects printing to write page images to a Printed folder under the temp
            // path, named after the report and page number; the old file is deleted first because
            // that folder is shared by every run.
            string printed = Path.Combine(Path.GetTempPath(), "Printed", "Printable-1.png");
            File.Delete(printed);
            string report = WriteReport("Printable.rpx");

            MainForm form = Program.Start(new[] { "-P" + report });
            // -P only opens the report, so nothing is written until Print is clicked.
            Assert.False(File.Exists(printed));
            Click(form, MainForm.Commands.Print);
            Assert.True(File.Exists(printed));

            Click(form, MainForm.Commands.Close);
            File.Delete(printed);
            // Printing from the explorer after Close writes the pages again, without leaving the
            // window in preview or opening another window.
            ClickExplorer(form, "Printable.rpx", "Print");
            Assert.True(File.Exists(printed));
            Assert.False(Surface(form).IsPreview);
            Assert.Same(form, WindowTrackerForm.Active.Forms.Single());
        }

        [Fact]
        public void TheExplorerListsReportsSavedSinceAndAnotherWindowsExplorerOffersTheSources()
        {
            // A report written after start-up should appear in the explorer once the window is
            // back on its start page, because the explorer reads its folder again each time it is
            // shown.
            MainForm first = Program.Start(new string[0]);
            string one = WriteReport("One.rpx");
            first.InvokeCommand(MainForm.Commands.RecentFile, one);
            Click(first, MainForm.Commands.Close);
            Assert.Equal("One.rpx", first.fileExplorer.Controls.OfType<TreeView>().Single().Nodes[0].Text);

            first.InvokeCommand(MainForm.Commands.RecentFile, one);
            // Opening Two from a window that already holds One gives a second window; after the
            // first window closes and the second closes its report, the second window's explorer
            // must offer the Reports source.
            MainForm second = (MainForm)first.InvokeCommand(MainForm.Commands.RecentFile, WriteReport("Two.rpx"));
            Click(first, MainForm.Commands.WindowClose);
            Click(second, MainForm.Commands.Close);
            Assert.Equal("Reports", second.fileExplorer.Controls.OfType<ComboBox>().Single().SelectedItem);
        }

        [Fact]
        public void CloseAsksAboutChangesAndACancelKeepsTheReport()
        {
            string old = Path.Combine(Folder, "Reports", "Changed.rdf");
            // The .rdf import marks the report modified, so Close asks about the changes, and
            // Cancel keeps the report open.
            File.WriteAllText(old, "Report=Changed\nSection=Detail,1");
            MainForm form = Program.Start(new[] { "-F" + old });

            Answer(() => { Click(form, MainForm.Commands.Close); return 0; }, d => DialogResult.Cancel);
            Assert.True(Surface(form).Visible);

            // Closing the window and cancelling the prompt keeps it findable by later copies.
            MethodInfo getProp = typeof(MainForm).GetNestedType("Win32", BindingFlags.NonPublic).GetMethod("GetProp");
            Answer(() => { form.Close(); return 0; }, d => DialogResult.Cancel);
            // After the cancelled close, the window property named ProgramID must still hold the
            // window's own handle.
            Assert.Equal(form.Handle, getProp.Invoke(null, new object[] { form.Handle, MainForm.ProgramID }));

            // No discards the changes, so the surface hides and drops its report; three prompts
            // were answered in all.
            Answer(() => { Click(form, MainForm.Commands.WindowClose); return 0; }, d => DialogResult.No);
            Assert.Equal(3, Dialogs.Count);
            Assert.False(Surface(form).Visible);
            Assert.Null(Surface(form).Report);
        }

        [Fact]
        public void DeleteRefusesFixedReportsAndDeletesOthersOnceConfirmed()
        {
            // A report whose Fixed attribute is true must be refused with the fixed-report error
            // and stay on disk.
            string fixedReport = WriteReport("Fixed.rpx", "<attribute name=\"Fixed\" value=\"true\" />");
            string plain = WriteReport("Plain.rpx"), batch = Path.Combine(Folder, "Reports", "Month.rbx");
            File.WriteAllText(batch, "Plain.rpx\n");
            MainForm form = Program.Start(new string[0]);

            Answer(() => { ClickExplorer(form, "Fixed.rpx", "Delete"); return 0; }, d => DialogResult.OK);
            Assert.Equal(Resources.ErrorCantDeleteFixedReport, Dialogs.Single());
            Assert.True(File.Exists(fixedReport));

            // Other reports, and batch files too, are deleted after Yes to a confirmation that
            // names the file, and their node leaves the tree.
            Answer(() => { ClickExplorer(form, "Plain.rpx", "Delete"); return 0; }, d => DialogResult.Yes);
            Assert.Equal(string.Format(Resources.QuestionConfirmDeleteFile, "Plain.rpx"), Dialogs.Last());
            Assert.False(File.Exists(plain));
            Assert.DoesNotContain(form.fileExplorer.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>(), n => n.Text == "Plain.rpx");

            Answer(() => { ClickExplorer(form, "Month.rbx", "Delete"); return 0; }, d => DialogResult.Yes);
            Assert.Equal(string.Format(Resources.QuestionConfirmDeleteFile, "Month.rbx"), Dialogs.Last());
            Assert.False(File.Exists(batch));
        }

        [Fact]
        public void StatusBarFollowsZoomMouseSectionsAndLongWork()
        {
            // Sections of 0.5 in, 4 in hidden and 2 in: the expected total of 2.50 in shows that
            // the hidden section is left out while the suppressPrinting one still counts.
            MainForm form = Program.Start(new[] { "-F" + WriteReport("Status.rpx",
                "<section name=\"Header\" height=\"0.5\" /><section name=\"Hidden\" height=\"4\" visible=\"false\" /><section name=\"Detail\" height=\"2\" suppressPrinting=\"true\" />") });
            ZoomSlider zoom = Get<ZoomSlider>(form, "zoomSlider");

            // The slider's percentage and the design scale track each other both ways: 150 gives a
            // scale of 1.5, and a scale of 0.5 moves the slider to 50.
            zoom.Value = 150;
            Assert.Equal(1.5f, Surface(form).DesignScale);
            Surface(form).DesignScale = 0.5f;
            Assert.Equal(50, zoom.Value);
            Assert.Equal("2.50 in", Item(form, MainForm.Commands.StatusTotalSectionHeight).Text);

            ((Sage.Designer.Model.IStatusBarService)form).SetLocation("1.00 in", "2.00 in");
            ((Sage.Designer.Model.IStatusBarService)form).SetDimension("8.00 in", "2.00 in");
            Assert.Equal("1.00 in, 2.00 in", Item(form, MainForm.Commands.StatusLocation).Text);
            // Location is shown as x and y joined by a comma, and the size goes through the
            // DimensionWH format.
            Assert.Equal(string.Format(Resources.DimensionWH, "8.00 in", "2.00 in"), Item(form, MainForm.Commands.StatusLabel).Text);

            bool cancelShown = false;
            // At each state change of the preview this records whether both the Cancel item and
            // the busy picture show, then clicks Cancel; the run must then end with no dialog,
            // back in design view with the normal title.
            Surface(form).ExecutionEngineStateChanged += (s, e) =>
            {
                cancelShown |= Item(form, MainForm.Commands.Cancel).Visible && Get<PictureBox>(form, "pictureBox").Image != null;
                Click(form, MainForm.Commands.Cancel);
            };
            Click(form, MainForm.Commands.Preview);
            Assert.True(cancelShown);
            Assert.Empty(Dialogs);
            Assert.Equal("Status.rpx - \"Status\" - " + Resources.ProgramName, form.Text);
            Assert.False(Surface(form).IsPreview);
            Assert.False(Item(form, MainForm.Commands.Cancel).Visible);
        }
    }
}
