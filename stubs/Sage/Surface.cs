// Stand-in for the maker's report designer surface (an engine, not rebuilt): it carries out the
// report commands on the plain XML report files, draws the report's sections and calls back the
// host's status-bar services while it works.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Sage.Query.Engine;
using Sage.Query.Engine.Model;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Engine.Model;
using Sage.Reporting.Services;
using Sage.Xml;
using ReportModel = Sage.Reporting.Engine.Model.Report;

namespace Sage.Reporting.Engine.UserInterface
{
    public interface IStatusBarService
    {
        void SetCurrentPage(int page);
        void SetPageCount(int count);
        void SetImage(Image image);
        void SetAllowCancel(bool allow);
    }

    public interface IRefreshUI
    {
        void AddDotNetBarManager(DotNetBarManager manager);
        void RemoveDotNetBarManager(DotNetBarManager manager);
        void RefreshView(DotNetBarManager manager);
        void BuildToolBox(DotNetBarManager manager);
        void RefreshToolBox(DotNetBarManager manager);
        void BuildRecentFiles(DotNetBarManager manager);
        void RefreshClipboard(DotNetBarManager manager);
        void RefreshFile(DotNetBarManager manager);
        void RefreshSections(DotNetBarManager manager);
        void RefreshFormat(DotNetBarManager manager);
    }

    public interface IScrollableContainer
    {
        Control Control { get; }
    }

    public interface IDesignSurfaceHost
    {
        DesignSurface DesignSurface { get; }
        void Show();
    }

    public interface IDesignSurfaceHostService
    {
        IDesignSurfaceHost CreateInstance();
        void DestroyInstance(IDesignSurfaceHost instance);
    }

    public interface IClipboardService
    {
        event EventHandler Changed;
    }

    public class InvokeCommandEventArgs : EventArgs
    {
        public InvokeCommandEventArgs(string name, object args)
        {
            Name = name;
            Args = args;
        }

        public string Name { get; private set; }
        public object Args { get; private set; }
    }

    public class CancelInvokeCommandEventArgs : InvokeCommandEventArgs
    {
        public CancelInvokeCommandEventArgs(string name, object args) : base(name, args)
        {
        }

        public bool Cancel { get; set; }
    }

    public class ExecutionEngineState
    {
        public enum Step { PossiblyIncomplete, Complete }

        public Step CurrentStep { get; internal set; }
    }

    public class ExecutionEngineChangedEventArgs : EventArgs
    {
        public ExecutionEngineState State { get; internal set; }
    }

    /// <summary>Which views show a command: the preview, the designer or both.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ViewAttribute : System.Attribute
    {
        public ViewAttribute(bool isPreview, bool isDesigner)
        {
            IsPreview = isPreview;
            IsDesigner = isDesigner;
        }

        public bool IsPreview { get; private set; }
        public bool IsDesigner { get; private set; }
    }

    public class ReportPage
    {
        public IEnumerable Sections { get; internal set; }
    }

    public class DesignSurface : Panel, IRefreshUI, IScrollableContainer, IServiceProvider
    {
        public class Commands
        {
            [View(true, true)] public const string Preview = "Preview";
            [View(true, true)] public const string Designer = "Designer";
            [View(false, true)] public const string Edit = "Edit";
            [View(true, true)] public const string View = "View";
            [View(false, true)] public const string Objects = "Objects";
            [View(false, true)] public const string Sections = "Sections";
            [View(false, true)] public const string Format = "Format";
            [View(false, true)] public const string Tools = "Tools";
            [View(false, true)] public const string Data = "Data";
            public const string NewReport = "NewReport";
            public const string NewParent = "NewParent";
            public const string NewTemplate = "NewTemplate";
            public const string NewBatchReport = "NewBatchReport";
            public const string Open = "Open";
            public const string Import = "Import";
            public const string Save = "Save";
            public const string SaveAs = "SaveAs";
            [View(true, true)] public const string Print = "Print";
            [View(true, true)] public const string Close = "Close";
            public const string DataSources = "DataSources";
        }

        /// <summary>Pages are this tall, in the report's units.</summary>
        internal const float PageHeight = 10f;
        private static bool _inBeforeHandler;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly List<DotNetBarManager> _managers = new List<DotNetBarManager>();
        private readonly Sage.Designer.DesignSurface _canvas;
        private List<string> _dataSourceSelection;
        private IDataProvider _activeDataProvider;
        private IReport _report;
        private float _designScale = 1f;
        private bool _busy, _abort;

        public DesignSurface()
        {
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
            _canvas = new Sage.Designer.DesignSurface(this) { Location = new Point(20, 20) };
            Controls.Add(_canvas);
        }

        public event EventHandler<CancelInvokeCommandEventArgs> BeforeInvokeCommand;
        public event EventHandler<InvokeCommandEventArgs> AfterInvokeCommand;
        public event EventHandler DesignScaleChanged, FilenameChanged, ActiveDataProviderChanged, ReportChanged, ReportPropertyChanged, LoadAbort;
        public event EventHandler<ExecutionEngineChangedEventArgs> ExecutionEngineStateChanged;

        public IReport Report
        {
            get { return _report; }
            set
            {
                _report = value;
                if (value == null)
                {
                    ReportFileInstance = null;
                    Modified = false;
                    IsPreview = false;
                }
                _canvas.UpdateSize();
                ReportChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The report as the preview shows it.</summary>
        public IReport ActualReport { get; set; }
        public IReport PrimaryReport { get { return _report; } }
        public IReportFile ReportFileInstance { get; private set; }
        public bool Modified { get; internal set; }
        public bool IsPreview { get; private set; }
        public int PageCount { get; private set; }

        public string FileName
        {
            get { return ReportFileInstance == null ? null : ReportFileInstance.GetFullFileName(); }
        }

        public IDataProvider ActiveDataProvider
        {
            get { return _activeDataProvider; }
            set
            {
                if (_activeDataProvider != value)
                {
                    _activeDataProvider = value;
                    ActiveDataProviderChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public float DesignScale
        {
            get { return _designScale; }
            set
            {
                if (_designScale != value)
                {
                    _designScale = value;
                    _canvas.UpdateSize();
                    DesignScaleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The sections on show: all of them in the designer, the printed ones in preview.</summary>
        public ReportPage CurrentPage
        {
            get { return _report == null ? null : new ReportPage { Sections = ((ReportModel)_report).Sections }; }
        }

        Control IScrollableContainer.Control
        {
            get { return this; }
        }

        /// <summary>The data sources to offer; names that are not registered (none chosen yet) leave all on offer.</summary>
        public void SetDataSourceSelection(List<string> names)
        {
            _dataSourceSelection = names;
        }

        public void InitializeDataSourceSelection(string defaultName)
        {
            string name = DataSourceRegistry.Current.Contains(defaultName) ? defaultName
                : (_dataSourceSelection ?? new List<string>()).Where(DataSourceRegistry.Current.Contains).Concat(DataSourceRegistry.Current.RegisteredNames).FirstOrDefault();
            ActiveDataProvider = name == null ? null : DataSourceRegistry.Current[name];
        }

        public void RegisterService(Type type, object service)
        {
            _services[type] = service;
        }

        public new object GetService(Type type)
        {
            object service;
            return _services.TryGetValue(type, out service) ? service : null;
        }

        /// <summary>A command is disabled when the active data source lists it in DisabledCommands.</summary>
        public bool IsFeatureDisabled(string command)
        {
            IAttribute disabled = _activeDataProvider == null || _activeDataProvider.Attributes == null ? null : _activeDataProvider.Attributes["DisabledCommands"];
            return disabled != null && Convert.ToString(disabled.Value).Split(';').Contains(command);
        }

        /// <summary>Stops long work; true when there was work to stop.</summary>
        public bool Abort()
        {
            _abort = _busy;
            return _busy;
        }

        /// <summary>Asks about unsaved changes; false when the user cancels.</summary>
        public bool SaveExisting()
        {
            if (_report == null || !Modified)
            {
                return true;
            }
            switch (MessageBox.Show(FindForm(), "Save the changes to \"" + _report.Name + "\"?", "Report", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    try
                    {
                        Execute(Commands.Save, null);
                        return true;
                    }
                    catch (OperationCanceledException)
                    {
                        return false;
                    }
                case DialogResult.No:
                    return true;
            }
            return false;
        }

        /// <summary>True would ask the host to reset the saved layouts; this surface never does.</summary>
        public bool SaveSettings()
        {
            return false;
        }

        public string GetOpenFilter(bool importOnly)
        {
            string[] ext = FileTypeDetails.FileExtensions;
            string old = "Old designer reports (*." + ext[4] + ")|*." + ext[4];
            return importOnly ? old : "Reports (*." + ext[0] + ";*." + ext[3] + ";*." + ext[6] + ")|*." + ext[0] + ";*." + ext[3] + ";*." + ext[6] + "|" + old + "|All files (*.*)|*.*";
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
        }

        public static string GetHelpFilePath(IServiceProvider provider)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reporting.chm");
        }

        /// <summary>
        /// Runs a command. BeforeInvokeCommand may take it over and cancel it; a command that
        /// such a handler invokes runs directly. AfterInvokeCommand follows a command that ran.
        /// </summary>
        public object InvokeCommand(string name, object args)
        {
            if (!_inBeforeHandler && BeforeInvokeCommand != null)
            {
                CancelInvokeCommandEventArgs before = new CancelInvokeCommandEventArgs(name, args);
                _inBeforeHandler = true;
                try
                {
                    BeforeInvokeCommand(this, before);
                }
                finally
                {
                    _inBeforeHandler = false;
                }
                if (before.Cancel)
                {
                    return null;
                }
            }
            object result = Execute(name, args);
            AfterInvokeCommand?.Invoke(this, new InvokeCommandEventArgs(name, args));
            return result;
        }

        private object Execute(string name, object args)
        {
            switch (name)
            {
                case Commands.NewReport:
                    int[] wizard = args as int[];
                    string reportName = NewReportWizard.Ask(FindForm(), wizard);
                    if (reportName == null)
                    {
                        throw new OperationCanceledException();
                    }
                    ReportModel report = new ReportModel { Name = reportName };
                    foreach (string section in new[] { "Report Header", "Page Header", "Detail", "Page Footer", "Report Footer" })
                    {
                        report.Sections.Add(new Section { Name = section, Dimension = new SizeF(8f, section == "Detail" ? 2f : 0.5f) });
                    }
                    SetReport(report, null);
                    return true;
                case Commands.Open:
                case Commands.Import:
                    IReportFile file = args as IReportFile ?? (args is string ? ReportFileIOFactory.CreateReportFile((string)args, ActiveDataProvider) : AskFile(name == Commands.Import));
                    if (!file.FileExists())
                    {
                        throw new FileNotFoundException("The report file was not found.", file.GetFullFileName());
                    }
                    ReportModel loaded = ReportXml.Load(file.GetFullFileName());
                    loaded.DataProviderInstance = ReportModel.OverrideDataProviderInstance ?? ActiveDataProvider;
                    bool imported = Conversion.ReportReader.IsOldReportDesignerFile(file.GetFullFileName());
                    if (!imported && !file.CanLock())
                    {
                        loaded.Flags |= IReportFlags.ReadOnlyFile;
                    }
                    SetReport(loaded, imported ? null : file);
                    Modified = imported;
                    if (!imported)
                    {
                        RecentFiles.Add(file.GetFullFileName());
                    }
                    return true;
                case Commands.Save:
                case Commands.SaveAs:
                    if (_report == null)
                    {
                        return false;
                    }
                    if (name == Commands.SaveAs || ReportFileInstance == null)
                    {
                        using (SaveFileDialog dialog = new SaveFileDialog { Filter = GetOpenFilter(false).Split('|').Take(2).Aggregate((a, b) => a + "|" + b), DefaultExt = FileTypeDetails.FileExtensions[0], FileName = _report.Name })
                        {
                            if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                            {
                                throw new OperationCanceledException();
                            }
                            ReportFileInstance = new ReportFile(dialog.FileName);
                        }
                    }
                    ReportXml.Save((ReportModel)_report, FileName);
                    Modified = false;
                    RecentFiles.Add(FileName);
                    FilenameChanged?.Invoke(this, EventArgs.Empty);
                    return true;
                case Commands.Preview:
                    if (_report != null)
                    {
                        ActualReport = _report;
                        IsPreview = true;
                        try
                        {
                            Render(null);
                        }
                        catch (OperationCanceledException)
                        {
                            Execute(Commands.Designer, null);
                            throw;
                        }
                    }
                    return true;
                case Commands.Print:
                    if (_report != null)
                    {
                        Render(AppSettings.Get("PrintFolder") ?? Path.Combine(Path.GetTempPath(), "Printed"));
                    }
                    return true;
                case Commands.Designer:
                    IsPreview = false;
                    _canvas.UpdateSize();
                    return true;
                case Commands.Close:
                    if (SaveExisting())
                    {
                        Report = null;
                    }
                    return true;
                case Commands.DataSources:
                    using (DataSourcesForm form = new DataSourcesForm())
                    {
                        return form.ShowDialog(FindForm()) == DialogResult.OK;
                    }
                case "About":
                    MessageBox.Show(FindForm(), "Report designer, with the stand-in report engine.", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                case "PayNow":
                    MessageBox.Show(FindForm(), "The billing service answers: not paid.", "Pay now", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
            }
            return null;
        }

        private IReportFile AskFile(bool import)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = GetOpenFilter(import) })
            {
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    throw new OperationCanceledException();
                }
                return new ReportFile(dialog.FileName);
            }
        }

        private void SetReport(IReport report, IReportFile file)
        {
            IsPreview = false;
            ActualReport = null;
            Report = report;
            ReportFileInstance = file;
            Modified = false;
            FilenameChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSectionResized()
        {
            Modified = true;
            ReportPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lays the printed sections out on pages, page by page, telling the host the page count,
        /// showing the status image and allowing Cancel meanwhile. With a folder, each page is
        /// printed there as an image (this stand-in has no printer).
        /// </summary>
        private void Render(string printFolder)
        {
            IStatusBarService status = GetService(typeof(IStatusBarService)) as IStatusBarService;
            List<Section> sections = ((ReportModel)_report).Sections.Where(s => s.Visible && !s.SuppressPrinting).ToList();
            int pages = Math.Max(1, (int)Math.Ceiling(sections.Sum(s => s.Dimension.Height) / PageHeight));
            _busy = true;
            _abort = false;
            status?.SetImage(BusyImage);
            status?.SetAllowCancel(true);
            SetEngineState(ExecutionEngineState.Step.PossiblyIncomplete);
            try
            {
                for (int page = 1; page <= pages; page++)
                {
                    for (int wait = 0; wait < 10; wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                    if (_abort)
                    {
                        throw new OperationCanceledException();
                    }
                    if (printFolder != null)
                    {
                        Directory.CreateDirectory(printFolder);
                        using (Bitmap image = _canvas.DrawPage(sections, page))
                        {
                            image.Save(Path.Combine(printFolder, _report.Name + "-" + page + ".png"));
                        }
                    }
                    status?.SetPageCount(page);
                    status?.SetCurrentPage(1);
                }
                PageCount = pages;
            }
            finally
            {
                _busy = false;
                status?.SetImage(null);
                status?.SetAllowCancel(false);
                SetEngineState(ExecutionEngineState.Step.Complete);
                _canvas.UpdateSize();
            }
        }

        private static readonly Image BusyImage = DrawBusyImage();

        private static Image DrawBusyImage()
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.FillEllipse(Brushes.SteelBlue, 2, 2, 12, 12);
            }
            return image;
        }

        private void SetEngineState(ExecutionEngineState.Step step)
        {
            ExecutionEngineStateChanged?.Invoke(this, new ExecutionEngineChangedEventArgs { State = new ExecutionEngineState { CurrentStep = step } });
        }

        public void AddDotNetBarManager(DotNetBarManager manager)
        {
            _managers.Add(manager);
        }

        public void RemoveDotNetBarManager(DotNetBarManager manager)
        {
            _managers.Remove(manager);
        }

        /// <summary>Report commands are enabled while a report is open.</summary>
        public void RefreshView(DotNetBarManager manager)
        {
            foreach (string command in new[] { Commands.Save, Commands.SaveAs, Commands.Print, Commands.Preview, Commands.Designer })
            {
                BaseItem item = manager.GetItem(command, true);
                if (item != null)
                {
                    item.Enabled = _report != null;
                }
            }
        }

        public void RefreshFile(DotNetBarManager manager)
        {
            RefreshView(manager);
        }

        public void BuildRecentFiles(DotNetBarManager manager)
        {
            BaseItem recent = manager.GetItem("RecentFiles", true);
            if (recent == null)
            {
                return;
            }
            foreach (BaseItem item in recent.SubItems.Cast<BaseItem>().ToList())
            {
                recent.SubItems.Remove(item);
            }
            foreach (string file in RecentFiles.GetRecentFiles())
            {
                recent.SubItems.Add(new ButtonItem { Name = "RecentFileItem", Text = file });
            }
        }

        // This surface has no toolbox, clipboard, section list or formatting to refresh.
        public void BuildToolBox(DotNetBarManager manager) { }
        public void RefreshToolBox(DotNetBarManager manager) { }
        public void RefreshClipboard(DotNetBarManager manager) { }
        public void RefreshSections(DotNetBarManager manager) { }
        public void RefreshFormat(DotNetBarManager manager) { }
    }

    /// <summary>Asks for the new report's name and layout; the wizard's type picks the layout.</summary>
    internal static class NewReportWizard
    {
        public static string Ask(IWin32Window owner, int[] groupAndType)
        {
            using (Form form = new Form { Text = "New report", Size = new Size(320, 130), StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                TextBox name = new TextBox { Text = "New report", Dock = DockStyle.Top };
                Label kind = new Label { Dock = DockStyle.Top, Text = groupAndType == null ? "Blank report" : "Group " + groupAndType[0] + ", type " + groupAndType[1] };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                form.Controls.AddRange(new Control[] { name, kind, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(owner) == DialogResult.OK && name.Text.Trim().Length > 0 ? name.Text.Trim() : null;
            }
        }
    }
}
