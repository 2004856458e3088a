// Stand-in for the maker's UI libraries (Sage.UI, Sage.UI.Forms) and the engine's dialogs:
// colour schemes, the zoom slider, the file explorer and the data-source dialogs.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevComponents.DotNetBar;
using Sage.Query.Engine;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Engine;
using Sage.Reporting.Services;

namespace Sage.UI
{
    public class ColorScheme
    {
        internal ColorScheme(Color schemeBase)
        {
            bool dark = schemeBase == Color.Black;
            BarBackground = dark ? Color.FromArgb(83, 83, 83) : schemeBase == Color.Gray ? Color.FromArgb(228, 228, 228) : Color.FromArgb(214, 228, 246);
            BarCaptionText = dark ? Color.WhiteSmoke : schemeBase == Color.Gray ? Color.DimGray : Color.FromArgb(21, 66, 139);
        }

        public Color BarBackground { get; private set; }
        public Color BarCaptionText { get; private set; }
    }

    /// <summary>The active colour scheme; its base (Blue, Gray or Black) comes from the
    /// appSetting "ColorScheme", and a change to the config file while the program runs applies.</summary>
    public class SchemeManager
    {
        private Color _base = ReadSetting();
        private readonly FileSystemWatcher _watcher;

        private SchemeManager()
        {
            string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            System.Threading.SynchronizationContext ui = System.Threading.SynchronizationContext.Current;
            if (ui != null && File.Exists(config))
            {
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(config), Path.GetFileName(config)) { EnableRaisingEvents = true };
                FileSystemEventHandler read = (s, e) => ui.Post(state => ReadConfigFile(), null);
                _watcher.Changed += read;
                _watcher.Created += read;
                _watcher.Renamed += (s, e) => read(s, e);
            }
        }

        private static Color ReadSetting()
        {
            return Color.FromName(AppSettings.Get("ColorScheme") ?? "Blue");
        }

        private void ReadConfigFile()
        {
            try
            {
                Color read = ReadSetting();
                if (read != _base)
                {
                    ColorSchemeBase = read;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException)
            {
                // The file is still being written; the next change reads it again.
            }
        }

        public static SchemeManager Active { get; } = new SchemeManager();

        public event EventHandler ColorSchemeChanged;

        public Color ColorSchemeBase
        {
            get { return _base; }
            set
            {
                _base = value;
                StandardForm.Managers.ForEach(UpdateColorScheme);
                ColorSchemeChanged?.Invoke(this, EventArgs.Empty);
                StandardForm.Managers.ForEach(m => Repaint(m.ParentForm));
            }
        }

        private static void Repaint(Control control)
        {
            control.Invalidate();
            foreach (Control child in control.Controls)
            {
                Repaint(child);
            }
        }

        public ColorScheme ColorScheme
        {
            get { return new ColorScheme(_base); }
        }

        public void UpdateColorScheme(DotNetBarManager manager)
        {
            foreach (Bar bar in manager.Bars)
            {
                if (bar.Control != null)
                {
                    bar.Control.BackColor = ColorScheme.BarBackground;
                    bar.Control.ForeColor = ColorScheme.BarCaptionText;
                }
            }
        }
    }

    public class StandardForm : Form
    {
        internal static readonly List<DotNetBarManager> Managers = new List<DotNetBarManager>();

        public static string HelpFile { get; set; }

        /// <summary>A registered manager follows later colour-scheme changes.</summary>
        public static void RegisterDotNetBarManager(DotNetBarManager manager)
        {
            Managers.Add(manager);
        }

        public static void UnregisterDotNetBarManager(DotNetBarManager manager)
        {
            Managers.Remove(manager);
        }
    }

    public class ZoomSlider : TrackBar
    {
        public ZoomSlider()
        {
            Minimum = 10;
            Maximum = 400;
            Value = 100;
            TickStyle = TickStyle.None;
            AutoSize = false;
            Size = new Size(120, 20);
        }
    }
}

namespace Sage.UI.Forms
{
    public class ThemeForm : Sage.UI.StandardForm
    {
    }
}

namespace Sage.Reporting.Engine.UserInterface
{
    /// <summary>The reports of the chosen data source, with buttons for the report jobs.</summary>
    public class FileExplorer : UserControl
    {
        private readonly ComboBox _sources = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private static List<string> _selectionSubset;
        private IDataProvider _provider;

        public event EventHandler NewClicked, OpenClicked, DeleteClicked, PrintClicked, PreviewClicked, DataSourcesClicked, DataProviderChanged;

        public FileExplorer()
        {
            ToolStrip buttons = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            AddButton(buttons, "New", () => NewClicked);
            AddButton(buttons, "Open", () => OpenClicked);
            AddButton(buttons, "Delete", () => DeleteClicked);
            AddButton(buttons, "Print", () => PrintClicked);
            AddButton(buttons, "Preview", () => PreviewClicked);
            AddButton(buttons, "Data sources", () => DataSourcesClicked);
            Controls.Add(_tree);
            Controls.Add(buttons);
            Controls.Add(_sources);
            _tree.NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag != null) OpenClicked?.Invoke(this, EventArgs.Empty); };
            _sources.SelectedIndexChanged += (s, e) => DataProviderInstance = DataSourceRegistry.Current[(string)_sources.SelectedItem];
        }

        private void AddButton(ToolStrip strip, string text, Func<EventHandler> handler)
        {
            strip.Items.Add(new ToolStripButton(text, null, (s, e) => handler()?.Invoke(this, EventArgs.Empty)) { Name = text });
        }

        /// <summary>The data sources offered, the same in every window; all registered ones when it names none of them.</summary>
        public List<string> DataSourceSelectionSubset
        {
            get { return _selectionSubset; }
            set { _selectionSubset = value; }
        }

        /// <summary>
        /// Each time it is shown, the folder is read again and the Data sources button follows
        /// DataSourceEditing; a window's explorer that was never initialized is initialized then.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                Controls.OfType<ToolStrip>().Single().Items["Data sources"].Visible = new Settings().DataSourceEditing;
                if (_sources.Items.Count == 0)
                {
                    Initialize(DataProvider);
                }
                else
                {
                    ListReports();
                }
            }
        }

        public string DataProvider
        {
            get { return _provider == null ? null : _provider.Name; }
        }

        public IDataProvider DataProviderInstance
        {
            get { return _provider; }
            set
            {
                if (_provider == value)
                {
                    return;
                }
                _provider = value;
                if (value != null && _sources.Items.Contains(value.Name))
                {
                    _sources.SelectedItem = value.Name;
                }
                ListReports();
                DataProviderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Initialize(string defaultDataSource)
        {
            _sources.Items.Clear();
            List<string> subset = (DataSourceSelectionSubset ?? new List<string>()).Where(DataSourceRegistry.Current.Contains).ToList();
            foreach (string name in DataSourceRegistry.Current.RegisteredNames.Where(n => subset.Count == 0 || subset.Contains(n)))
            {
                _sources.Items.Add(name);
            }
            string chosen = DataSourceRegistry.Current.Contains(defaultDataSource) ? DataSourceRegistry.Current[defaultDataSource].Name : _sources.Items.Cast<string>().FirstOrDefault();
            _provider = null;
            DataProviderInstance = chosen == null ? null : DataSourceRegistry.Current[chosen];
        }

        /// <summary>Reads the data sources and the reports again.</summary>
        public new void Refresh()
        {
            string current = DataProvider;
            Initialize(current);
        }

        /// <summary>The full path of the selected report, or null.</summary>
        public string GetSelectedFile()
        {
            return _tree.SelectedNode == null ? null : _tree.SelectedNode.Tag as string;
        }

        public void RemoveSelectedNode()
        {
            _tree.SelectedNode?.Remove();
        }

        private void ListReports()
        {
            _tree.Nodes.Clear();
            IReportConfigurationService config = (_provider as IServiceProvider)?.GetService(typeof(IReportConfigurationService)) as IReportConfigurationService;
            string folder = config == null ? null : config.GetFilePath(PathType.ReportingPath, PathOperation.SaveReport, null);
            if (folder != null && Directory.Exists(folder))
            {
                AddFolder(_tree.Nodes, folder);
            }
            _tree.ExpandAll();
        }

        private static void AddFolder(TreeNodeCollection nodes, string folder)
        {
            foreach (string sub in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                AddFolder(nodes.Add(Path.GetFileName(sub)).Nodes, sub);
            }
            foreach (string file in Directory.GetFiles(folder).Where(f => !f.EndsWith(".lock")).OrderBy(f => f))
            {
                nodes.Add(new TreeNode(Path.GetFileName(file)) { Tag = file });
            }
        }
    }

    /// <summary>Asks which of the registered data sources to work with.</summary>
    public class DataSourceSelectionForm : Form
    {
        private readonly CheckedListBox _list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public DataSourceSelectionForm()
        {
            Text = "Data sources";
            Size = new Size(320, 260);
            StartPosition = FormStartPosition.CenterScreen;
            _list.Items.AddRange(DataSourceRegistry.Current.RegisteredNames);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Enabled = false };
            _list.ItemCheck += (s, e) => ok.Enabled = _list.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1) > 0;
            Controls.Add(_list);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public List<string> SelectedDataSources
        {
            get { return _list.CheckedItems.Cast<string>().ToList(); }
        }
    }

    /// <summary>Shows the reports that a batch file (one report path a line) runs.</summary>
    public class BatchReportEditorForm : Form
    {
        private readonly ListBox _reports = new ListBox { Dock = DockStyle.Fill };
        private readonly ComboBox _sources = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };

        public BatchReportEditorForm()
        {
            Size = new Size(400, 300);
            Controls.Add(_reports);
            Controls.Add(_sources);
            _sources.Items.AddRange(DataSourceRegistry.Current.RegisteredNames);
        }

        public string DataProvider
        {
            get { return (string)_sources.SelectedItem; }
            set { _sources.SelectedItem = value; }
        }

        public bool ShowDataSourceDropDown
        {
            get { return _sources.Visible; }
            set { _sources.Visible = value; }
        }

        public void LoadFile(IReportFile file)
        {
            Text = file.GetFileName();
            _reports.Items.Clear();
            _reports.Items.AddRange(File.ReadAllLines(file.GetFullFileName()).Where(l => l.Trim().Length > 0).ToArray());
        }
    }

    /// <summary>Edits the data-sources file: name, provider type and configuration of each source.</summary>
    internal class DataSourcesForm : Form
    {
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill };

        public DataSourcesForm()
        {
            Text = "Data sources";
            Size = new Size(600, 300);
            StartPosition = FormStartPosition.CenterParent;
            _grid.Columns.Add("name", "Name");
            _grid.Columns.Add("type", "Provider type");
            _grid.Columns.Add("configuration", "Configuration");
            XDocument doc = ReadFile();
            foreach (XElement node in doc.Root.Elements("dataSource"))
            {
                _grid.Rows[_grid.Rows.Add((string)node.Attribute("name"), (string)node.Attribute("type"), (string)node.Attribute("configuration"))].Tag = node;
            }
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (s, e) => { Save(doc); DialogResult = DialogResult.OK; };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Controls.Add(_grid);
            Controls.Add(ok);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        private static XDocument ReadFile()
        {
            string file = DataSourceRegistry.Current.FileName;
            return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("dataSources"));
        }

        /// <summary>Writes the rows back, keeping each source's attributes, and reads the registry anew.</summary>
        private void Save(XDocument doc)
        {
            _grid.EndEdit();
            List<XElement> kept = new List<XElement>();
            foreach (DataGridViewRow row in _grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && r.Cells[0].Value != null))
            {
                XElement node = row.Tag as XElement ?? new XElement("dataSource");
                for (int i = 0; i < 3; i++)
                {
                    node.SetAttributeValue(_grid.Columns[i].Name, Convert.ToString(row.Cells[i].Value));
                }
                kept.Add(node);
            }
            doc.Root.ReplaceNodes(kept);
            doc.Save(DataSourceRegistry.Current.FileName);
            DataSourceRegistry.Current = new DataSourceRegistry(DataSourceRegistry.Current.FileName);
        }
    }
}
