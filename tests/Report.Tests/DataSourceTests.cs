/*
 * Runs the program through its start-up and command-line entry points to check how data sources
 * are chosen, registered, edited and hidden. Each test starts from the fresh folder and one-source
 * data-sources file that the base class writes. Dialogs the program opens are answered through
 * Answer, and the text of each one lands in Dialogs for later asserts. The tests find the
 * explorer's child controls by type with Single, so they rely on the explorer holding exactly one
 * TreeView, one ComboBox and one ToolStrip.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BririNo;
using DevComponents.DotNetBar;
using Sage.Query.Engine;
using Sage.Reporting.Engine.UserInterface;
using Xunit;

namespace Report.Tests
{
    public class DataSourceTests : DesignerTest
    {
        /// <summary>
        /// Full type name of the folder provider that every source in these tests uses, the same
        /// one the base class registers by default.
        /// </summary>
        private const string Provider = "Sage.Query.Engine.Model.DataProvider.FolderDataProvider";

        [Fact]
        public void ChoosingAnotherSourceChangesProviderBatchButtonAndHelpLinks()
        {
            // The script only touches the file named ran, so the polling at the end can tell that
            // the help link really started it; it needs /bin/sh and chmod to be present.
            string script = Path.Combine(Folder, "help.sh"), ran = Path.Combine(Folder, "ran");
            File.WriteAllText(script, "#!/bin/sh\ntouch " + ran + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            WriteReport("First.rpx");
            Directory.CreateDirectory(Path.Combine(Folder, "Second"));
            // A offers batch reports over the Reports folder, which holds First.rpx; B points at
            // the empty Second folder and has a HelpLinks attribute of the form Run=script, and
            // the test expects Run to become the help link's text.
            WriteSources("<dataSource name=\"A\" type=\"" + Provider + "\" configuration=\"Reports\"><attribute name=\"HasBatchReportSupport\" value=\"true\" /></dataSource>" +
                "<dataSource name=\"B\" type=\"" + Provider + "\" configuration=\"Second\"><attribute name=\"HelpLinks\" value=\"Run=" + script + "\" /></dataSource>");
            // With two sources registered, start-up asks which ones to use; both are checked,
            // since the dialog's OK button stays disabled until at least one item is checked.
            MainForm form = Answer(() => Program.Start(new string[0]), dialog =>
            {
                CheckedListBox list = dialog.Controls.OfType<CheckedListBox>().Single();
                list.SetItemChecked(0, true);
                list.SetItemChecked(1, true);
                return DialogResult.OK;
            });
            TreeView tree = form.fileExplorer.Controls.OfType<TreeView>().Single();
            Assert.Equal("First.rpx", tree.Nodes[0].Text);
            Assert.True(Item(form, MainForm.Commands.NewBatchReport).Visible);

            // Setting SelectedItem raises SelectedIndexChanged, which sets the explorer's
            // provider; the asserts after it check that the design surface, the tree and the menus
            // all follow B.
            form.fileExplorer.Controls.OfType<ComboBox>().Single().SelectedItem = "B";

            Assert.Equal("B", Surface(form).ActiveDataProvider.Name);
            Assert.Empty(tree.Nodes);
            Assert.False(Item(form, MainForm.Commands.NewBatchReport).Visible);
            Assert.False(Item(form, "AskSage").Visible);
            Assert.Equal("Run", Item(form, MainForm.Commands.HelpMenuLink).Text);
            Click(form, MainForm.Commands.HelpMenuLink);
            // The help link's process runs alongside the test, so this waits at most 50 times 100
            // ms, five seconds in all, for the marker file to appear.
            for (int wait = 0; wait < 50 && !File.Exists(ran); wait++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(ran));
        }

        [Fact]
        public void ConfigureDataSourcesEditsTheFileAndTheExplorerFollows()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "Moved"));
            File.WriteAllText(Path.Combine(Folder, "Moved", "Moved.rpx"), "<report name=\"Moved\" />");
            MainForm form = Program.Start(new string[0]);

            // Answer needs a result from its job, so the menu click is wrapped in a lambda that
            // returns 0.
            Answer(() => { Click(form, MainForm.Commands.DataSources); return 0; }, dialog =>
            {
                // Row 0 is the only source, Reports, and cell 2 is its Configuration column;
                // pointing it at Moved and pressing OK should save the file and make the explorer
                // list Moved.rpx.
                dialog.Controls.OfType<DataGridView>().Single().Rows[0].Cells[2].Value = "Moved";
                dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                return DialogResult.OK;
            });

            Assert.Contains("configuration=\"Moved\"", File.ReadAllText(Path.Combine(Folder, "DataSources.xml")));
            Assert.Equal("Moved.rpx", form.fileExplorer.Controls.OfType<TreeView>().Single().Nodes[0].Text);
        }

        [Fact]
        public void DataSourceEditingOffHidesTheStartItemAndTheMenuItem()
        {
            string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            // This writes the program's own config file to turn DataSourceEditing off; finally
            // deletes it so that later tests read the defaults again.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"DataSourceEditing\" value=\"false\" /></appSettings></configuration>");
            try
            {
                MainForm form = Program.Start(new string[0]);
                Assert.False(Item(form, MainForm.Commands.DataSources).Visible);
                Assert.False(Get<PanelEx>(Get<StartupPage>(form, "startupPage"), "configureDataSourcesStartItem").Visible);
                // Available is read because it gives the item's own setting, while Visible also
                // depends on whether its strip is on screen.
                Assert.False(form.fileExplorer.Controls.OfType<ToolStrip>().Single().Items["Data sources"].Available);
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public void LibrarySwitchesUseRegisterAndForceProviders()
        {
            WriteSources("<dataSource name=\"A\" type=\"" + Provider + "\" configuration=\"Reports\" /><dataSource name=\"B\" type=\"" + Provider + "\" configuration=\"Reports\" />");
            string report = WriteReport("Forced.rpx");

            // -A gets name=source pairs with spaces around them and one part without '='; the test
            // expects -Ly to end on source B all the same.
            MainForm form = Program.Start(new[] { "-Ax = A ; y=B;broken", "-Ly" });
            Assert.Equal("B", Surface(form).ActiveDataProvider.Name);

            // Neither a provider type that cannot be resolved nor a -L value with only two parts
            // may register a source.
            form.ProcessCommandLine(new[] { "-LNice;NoSuch.Type;Reports", "-LHalf;" + Provider });
            Assert.False(DataSourceRegistry.Current.Contains("Nice") || DataSourceRegistry.Current.Contains("Half"));

            // Spaces around the three -L parts are expected to be trimmed, the report opened with
            // -F should use the Nice provider, and no override may remain afterwards.
            form.ProcessCommandLine(new[] { "-L Nice ; " + Provider + " ; Reports", "-F" + report });
            Assert.Same(DataSourceRegistry.Current["Nice"], Surface(form).Report.DataProviderInstance);
            Assert.Equal("Reports", DataSourceRegistry.Current["Nice"].Configuration);
            Assert.Null(Sage.Reporting.Engine.Model.Report.OverrideDataProviderInstance);

            // A -F naming a missing file must throw FileNotFoundException and still leave the
            // override cleared.
            Assert.Throws<FileNotFoundException>(() => form.ProcessCommandLine(new[] { "-LLost;" + Provider + ";Reports", "-F" + Path.Combine(Folder, "Reports", "None.rpx") }));
            Assert.Null(Sage.Reporting.Engine.Model.Report.OverrideDataProviderInstance);
        }

        [Fact]
        public void EnvironmentSwitchSetsAttributesWithOrWithoutAValue()
        {
            // -RCompany=3 gives a value, -RFlag gives one with an empty value, and too=many=parts,
            // which splits into three parts on '=', is expected to be ignored.
            MainForm form = Program.Start(new[] { "-RCompany=3", "-RFlag", "-Rtoo=many=parts" });

            Sage.Query.Engine.Attributes attributes = Surface(form).ActiveDataProvider.Attributes;
            Assert.Equal("3", attributes["Company"].Value);
            Assert.Equal("", attributes["Flag"].Value);
            Assert.False(attributes.Contains("too"));
        }

        [Fact]
        public void AboutPayNowAndArgumentFilesAnswerOnScreen()
        {
            string report = WriteReport("Paid.rpx"), arguments = Path.Combine(Folder, "args.txt");
            // An argument that starts with @ names a file whose contents are read as further
            // switches; this one holds -PAYNOW and -F.
            File.WriteAllText(arguments, "-PAYNOW -F" + report);

            MainForm form = Answer(() => Program.Start(new[] { "@" + arguments }), d => DialogResult.OK);
            Answer(() => form.ProcessCommandLine(new[] { "-H" }), d => DialogResult.OK);

            Assert.Equal("Paid", Surface(form).Report.Name);
            // Dialogs[0] comes from -PAYNOW during start-up and Dialogs[1] from the -H about box.
            Assert.Contains("not paid", Dialogs[0]);
            Assert.Contains("Report designer", Dialogs[1]);
        }

        [Fact]
        public void OpeningAReportOfASourceWhoseFolderIsMissingShowsTheConnectionError()
        {
            string report = WriteReport("Lost.rpx");
            // The only source now points at Gone, a folder that is never created, so opening a
            // report through it must show exactly one error dialog.
            WriteSources("<dataSource name=\"Reports\" type=\"" + Provider + "\" configuration=\"Gone\" />");

            Answer(() => Program.Start(new[] { "-F" + report }), d => DialogResult.OK);

            Assert.Contains("cannot be reached", Dialogs.Single());
        }
    }
}
