/*
 * Hosts one report-designer window: a DesignSurface inside DotNetBar menus, toolbars and a status
 * bar, with a file explorer, and a startup page shown while no report is open. Bar clicks reach
 * InvokeCommand, which calls a private method named after the item plus "_Click" when one exists
 * and otherwise hands the command to the design surface; the surface's BeforeInvokeCommand and
 * AfterInvokeCommand events route Open, NewReport, Print, Preview and Close back into those
 * methods. ProcessCommandLine applies switches and opens files, and a second launch forwards its
 * arguments to the first window through WM_COPYDATA, finding that window by a property set in
 * Form_Load. Extra windows are created and closed through WindowTrackerForm, and CanReuseForm
 * decides whether a report goes into this window or a new one. Window bounds are kept in the
 * registry and bar layouts in files in the user data folder, with one layout for the designer and
 * one for the startup page, switched by ShowDesignComponents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DevComponents.DotNetBar;
using Microsoft.Win32;
using Sage.Reporting.Services;
using Sage.Reporting.Engine;
using Sage.Reporting.Engine.Model;
using Sage.Reporting.Engine.UserInterface;
using Sage.Reporting.Conversion;
using Sage.Reporting.Model;
using Sage.Designer.Model;
using Sage.Query.Engine;
using Sage.Query.Engine.Model;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Services.VFS;
using Sage.UI;
using Sage.UI.Forms;
using Sage.Utils;
using Sage.Xml;
using Thread = System.Threading.Thread;

namespace BririNo
{
    public partial class MainForm : ThemeForm, IDesignSurfaceHostService, Sage.Reporting.Engine.UserInterface.IStatusBarService, Sage.Designer.Model.IStatusBarService
    {
        #region Non Public Win32

        /// <summary>
        /// Native calls for the single-instance hand-off. SendMessage with a COPYDATASTRUCT carries
        /// the argument text, and GetProp, SetProp and RemoveProp store and read this window's
        /// handle under a named window property.
        /// </summary>
        private class Win32
        {
            /// <summary>
            /// Windows message number of WM_COPYDATA. SendMessageToRunning sends it and WndProc
            /// compares incoming messages against it.
            /// </summary>
            public const Int32 WM_COPYDATA = 74;

            [DllImport("user32.DLL")]
            public static extern Int64 SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
            [DllImport("user32")]
            public static extern IntPtr GetProp(IntPtr hwnd, string lpString);
            [DllImport("user32")]
            public static extern int SetProp(IntPtr hwnd, string lpString, int hData);
            [DllImport("user32")]
            public static extern IntPtr RemoveProp(IntPtr hwnd, string lpString);

            /// <summary>
            /// Sequential layout makes the struct match the native COPYDATASTRUCT that
            /// Marshal.PtrToStructure reads in WndProc. dwData is sent as zero, cbData holds the
            /// byte count and lpData points at the ANSI text.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct COPYDATASTRUCT
            {
                public IntPtr dwData;
                public int cbData;
                public IntPtr lpData;
            }

            public delegate int EnumWindowsProc(IntPtr hwnd, int lParam);
        }

        /// <summary>
        /// Overload with plain IntPtr parameters, used by RefreshPage to send WM_SETREDRAW to the
        /// design surface.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region EventHandling

        /// <summary>
        /// Event data raised through OnFilenameChanged. When the report is closed the name is null,
        /// the read-only flag is false and the file is null.
        /// </summary>
        public class FilenameChangedEventArgs : EventArgs
        {
            private string _strFilename;
            private bool _bIsReadOnlyFile;
            private IReportFile _reportFile;

            public FilenameChangedEventArgs() : base()
            {
            }

            public FilenameChangedEventArgs(string filename, bool isReadOnly, IReportFile reportFile) : base()
            {
                _strFilename = filename;
                _bIsReadOnlyFile = isReadOnly;
                _reportFile = reportFile;
            }

            public string Filename
            {
                set { _strFilename = value; }
                get { return _strFilename; }
            }

            public bool IsReadOnlyFile
            {
                set { _bIsReadOnlyFile = value; }
                get { return _bIsReadOnlyFile; }
            }

            public IReportFile ReportFileInstance
            {
                set { _reportFile = value; }
                get { return _reportFile; }
            }
        }

        /// <summary>
        /// Signature of the FilenameChanged event raised from OnFilenameChanged.
        /// </summary>
        public delegate void FilenameChangedEventHandler(object sender,
            FilenameChangedEventArgs e);

        #endregion

        #region Constants

        /// <summary>
        /// Names of the bar layout files in the per-user data folder. GetLayoutFilename picks the
        /// Design file while the designer is shown and the other file while the startup page is
        /// shown.
        /// </summary>
        internal const string DesignLayoutFilename = "LanleNo.Design.Layout";
        internal const string LayoutFilename = "LanleNo.Layout";
        /// <summary>
        /// Name of the window property under which Form_Load stores this window's handle and
        /// GetRunningInstance looks it up. Every instance must use the same text, or a second
        /// launch cannot find the first.
        /// </summary>
        internal const string ProgramID = "2786742D-3255-42DD-9562-FB1648DF53B9";

        /// <summary>
        /// Registry path under HKEY_CURRENT_USER where LoadSettings and SaveSettings keep window
        /// position, size and state, stored under the value names below.
        /// </summary>
        internal const string RegistryKeyRoot = "Software\\Sage\\Report Designer\\";
        internal const string SettingsKey = RegistryKeyRoot + "Settings\\";
        internal const string GeneralKey = SettingsKey + "General";
        internal const string WindowStateValue = "WindowState";
        internal const string LeftValue = "Left";
        internal const string TopValue = "Top";
        internal const string WidthValue = "Width";
        internal const string HeightValue = "Height";

        /// <summary>
        /// Switch letters, stored as character codes because ProcessCommandLine casts the second
        /// character of an argument to byte and then to this enum: 76 is 'L', 70 'F', 80 'P', 82
        /// 'R', 87 'W', 65 'A' and 72 'H'. Matching depends on case, so "-f" matches no member and
        /// has no effect.
        /// </summary>
        private enum CommandLineOption : byte
        {
            ReportLibrary = 76,
            Filename = 70,
            Print = 80,
            Environment = 82,
            Wizard = 87,
            AliasReportLibrary = 65,
            ShowHelpAbout = 72
        }

        /// <summary>
        /// Item names from the DotNetBar definition, added to the design surface's command names,
        /// so that InvokeCommand can look up "&lt;name&gt;_Click" for names from either set.
        /// </summary>
        public class Commands : DesignSurface.Commands
        {
            #region ControlIds

            public const string Exit = "Exit";
            public const string StatusLabel = "StatusLabel";
            public const string StatusLabelZoom = "StatusLabelZoom";
            public const string StatusPageLabel = "StatusPageLabel";
            public const string StatusLocation = "StatusLocation";
            public const string StatusLocked = "StatusLocked";
            public const string StatusTotalSectionHeight = "StatusTotalSectionHeight";
            public const string RecentFile = "RecentFile";
            public const string WindowClose = "WindowClose";
            public const string Cancel = "Cancel";
            public const string HelpMenuLink = "HelpMenuLink";
            #endregion
        }

        /// <summary>
        /// Names of container items whose hosted controls are filled in by
        /// dotNetBarManager_ContainerLoadControl.
        /// </summary>
        public class Containers
        {
            public const string ZoomSliderContainer = "ZoomSliderContainer";
            public const string FileExplorerContainer = "FileExplorerContainer";
            public const string StatusImage = "StatusImage";
        }

        /// <summary>
        /// Bar names used as keys into dotNetBarManager.Bars.
        /// </summary>
        public class ToolBars
        {
            public const string FileExplorer = "FileExplorer";
            public const string MainMenu = "mainMenu";
            public const string StatusBar = "StatusBar";
        }

        #endregion

        #region PrivateVariables

        /// <summary>
        /// Set in Form_Load once the stored settings and layout are applied. SaveSettings does
        /// nothing until then, so an early save cannot overwrite the stored bounds with the
        /// designer's defaults.
        /// </summary>
        private bool _bIsFullyLoaded = false;
        /// <summary>
        /// Raised at the start of Dispose so that RefreshClipboard ignores clipboard or selection
        /// events fired while the form is torn down.
        /// </summary>
        private bool _bDisposing;

        private System.ComponentModel.IContainer components;
        private DesignSurface designSurface;
        private DotNetBarManager dotNetBarManager;
        private DockSite barBottomDockSite;
        private DockSite barLeftDockSite;
        private DockSite barRightDockSite;
        private DockSite barTopDockSite;
        private ZoomSlider zoomSlider;
        private PictureBox pictureBox;
        public FileExplorer fileExplorer;
        private StartupPage startupPage;
        /// <summary>
        /// True while the startup page is shown instead of the designer. Only ShowDesignComponents
        /// changes it; CanReuseForm, layout-file choice and the lock indicator read it.
        /// </summary>
        private bool _bDesignerComponentsHidden;

        /// <summary>
        /// Handle of the first instance's window. GetRunningInstance fills it in the second process
        /// just before SendMessageToRunning sends to it.
        /// </summary>
        private static IntPtr ExistingInstanceHandle = IntPtr.Zero;
        /// <summary>
        /// Static guard: a WM_COPYDATA that arrives while an earlier one is still being processed,
        /// for example through a message loop run by a dialog, goes straight to base.WndProc and is
        /// not handled again.
        /// </summary>
        private static bool _bProcessingMessage = false;

        /// <summary>
        /// Items hidden while the startup page shows and shown again with the designer, walked by
        /// ShowCommands. Names with no matching item are skipped, so the custom names only matter
        /// when the bar definition contains them.
        /// </summary>
        private static readonly string[] DesignComponentCommands =
            new string[] { Commands.Preview, Commands.Designer,
										 Commands.StatusLabelZoom,
										 Commands.StatusPageLabel,
										 Commands.StatusLocation,
										 Commands.StatusTotalSectionHeight,
										 Containers.StatusImage,
										 Containers.ZoomSliderContainer,
										 Commands.Edit,
										 Commands.View,
										 Commands.Objects,
										 Commands.Sections,
										 Commands.Format,
										 Commands.Tools,
										 Commands.Data,
										 Commands.WindowClose,
		#region  CustomCommands
										 "JoinEditor",
										 "ReportToExcel",
										 "DataToExcel",
										 "Email",
										 "EMail",
										 "SendTo",
										 "Report"
                                         #endregion
            };
        #endregion

        #region Public

        /// <summary>
        /// InitializeComponent must run first, because OnInitialise wires events on the controls it
        /// creates and assigns the bar definition.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _bIsFullyLoaded = false;
            this.OnInitialise();
        }

        /// <summary>
        /// Chooses which data sources the explorer and the design surface offer. With no arguments
        /// and no stored choice, several registered sources bring up a selection dialog whose first
        /// pick is saved, a single registered source is used without asking, and no registered
        /// source leaves the selection unset. Any argument, or a stored choice, selects just the
        /// stored source. Afterwards the -L value from the arguments becomes the default for both.
        /// </summary>
        internal void ShowDataProviderSelection(string[] args)
        {
            Settings settings = new Settings();

            if ((args.GetLength(0) == 0) && (settings.DataSourceSelected == string.Empty))
            {
                if (DataSourceRegistry.Current.RegisteredNames.GetLength(0) > 1)
                {
                    DataSourceSelectionForm dssForm = new DataSourceSelectionForm();

                    if (dssForm.ShowDialog() == DialogResult.OK)
                    {
                        fileExplorer.DataSourceSelectionSubset = dssForm.SelectedDataSources;
                        designSurface.SetDataSourceSelection(fileExplorer.DataSourceSelectionSubset);

                        // Only the first selected source is saved, so the next start skips the
                        // dialog and uses that single source.
                        settings.DataSourceSelected = fileExplorer.DataSourceSelectionSubset[0];
                        settings.Save();
                    }
                }
                else if (DataSourceRegistry.Current.RegisteredNames.GetLength(0) > 0)
                {
                    List<string> singleSource = new List<string>();
                    singleSource.Add(DataSourceRegistry.Current.RegisteredNames[0]);

                    fileExplorer.DataSourceSelectionSubset = singleSource;
                    designSurface.SetDataSourceSelection(singleSource);
                }
            }
            else
            {
                List<string> singleSource = new List<string>();
                singleSource.Add(settings.DataSourceSelected);

                fileExplorer.DataSourceSelectionSubset = singleSource;
                designSurface.SetDataSourceSelection(singleSource);
            }

            // Yields the text after -L or /L, or string.Empty, and hands it to both the explorer
            // and the surface as their default source.
            string defaultDataSource = GetDataSourceFromCommandLine(args);
            fileExplorer.Initialize(defaultDataSource);
            designSurface.InitializeDataSourceSelection(defaultDataSource);
        }

        /// <summary>
        /// Returns the text after the first argument that starts with - or / and has L as its
        /// second character; "/LAccounts" gives "Accounts". The semicolon form is not split here,
        /// so "-LName;Type;Config" returns everything after the switch. Returns string.Empty when
        /// there is no such argument.
        /// </summary>
        private string GetDataSourceFromCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string strArg = args[i];
                // IndexOfAny returning 0 means the first character is - or /, and the length check
                // keeps strArg[1] in range.
                if (((strArg.IndexOfAny(new char[] { '-', '/' }) == 0)) &&
                    ((strArg.Length >= 2)) &&
                    ((byte)strArg[1] == (byte)CommandLineOption.ReportLibrary))
                {
                    return strArg.Substring(2);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs in the second process. It joins the arguments with '|', finds the first window's
        /// handle and sends the text as WM_COPYDATA. SendMessage waits for the receiving WndProc to
        /// return, so the unmanaged buffer is freed only after the other window has read it.
        /// </summary>
        internal static void SendMessageToRunning(string[] args)
        {
            string strArgs = GetSerializedArgs(args);
            GetRunningInstance();

            // cbData is the byte count of the text without the trailing null that
            // StringToHGlobalAnsi adds, and WndProc reads back exactly that many bytes.
            IntPtr buffer = Marshal.StringToHGlobalAnsi(strArgs);
            Win32.COPYDATASTRUCT stData = new Win32.COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                cbData = Encoding.Default.GetByteCount(strArgs),
                lpData = buffer
            };
            // Blocks until the other window has handled the message, including its run of
            // ProcessCommandLine.
            Win32.SendMessage(ExistingInstanceHandle, Win32.WM_COPYDATA, IntPtr.Zero, ref stData);
            Marshal.FreeHGlobal(buffer);
        }

        #endregion

        #region Non Public

        #region Overrides
        /// <summary>
        /// Receives arguments forwarded by SendMessageToRunning. A non-empty payload is split and
        /// processed like a local command line, with any error shown through HandleException. An
        /// empty payload, from a second launch with no arguments, only brings this window to the
        /// front. The message always goes on to base.WndProc afterwards.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == Win32.WM_COPYDATA && !_bProcessingMessage)
            {
                string strRawCommandLine = string.Empty;
                Win32.COPYDATASTRUCT stData =
                            (Win32.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(Win32.COPYDATASTRUCT));

                if (stData.cbData > 0)
                {
                    // The payload is read as cbData bytes of ANSI text, matching how
                    // SendMessageToRunning packs it. Arguments come joined by '|', so "-Fa.rpt|-P"
                    // is split back into two arguments.
                    strRawCommandLine = Marshal.PtrToStringAnsi(stData.lpData, stData.cbData);
                }

                if (!string.IsNullOrEmpty(strRawCommandLine))
                {
                    // The guard is raised before processing and cleared in the finally block, so
                    // an exception cannot leave it set and block later messages.
                    _bProcessingMessage = true;
                    try
                    {
                        string[] args = GetSeparateArgs(strRawCommandLine);
                        ProcessCommandLine(args);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                    finally
                    {
                        _bProcessingMessage = false;
                    }
                }
                else
                {
                    BringToFrontOfAll();
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Shows, restores and activates the window. TopMost is on only around BringToFront and
        /// Activate and is set back to false in finally, so the window comes above other
        /// applications without staying pinned there.
        /// </summary>
        public void BringToFrontOfAll()
        {
            Show();
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;

            this.TopMost = true;
            try
            {
                this.BringToFront();
                this.Activate();
            }
            finally
            {
                this.TopMost = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            _bDisposing = true;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Single Instance

        /// <summary>
        /// Looks for another process with the same executable path and a different process id, then
        /// reads the ProgramID property of its main window, which Form_Load set to that window's
        /// handle. Only a non-zero value is stored. Because the full module path must match, a copy
        /// of the program in another folder is not taken as the running instance.
        /// </summary>
        private static void GetRunningInstance()
        {
            int currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            string currentExePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            string processName = System.IO.Path.GetFileNameWithoutExtension(
                System.Reflection.Assembly.GetEntryAssembly().Location);

            System.Diagnostics.Process runningProcess = System.Diagnostics.Process.GetProcessesByName(processName)
                .FirstOrDefault(p => p.MainModule.FileName == currentExePath && p.Id != currentProcessId);

            IntPtr handle = Win32.GetProp(runningProcess.MainWindowHandle, ProgramID);
            if (handle.ToInt32() != 0)
            {
                ExistingInstanceHandle = handle;
            }
        }

        /// <summary>
        /// Joins the arguments with '|', so {"-LX", "report.rpt"} becomes "-LX|report.rpt", and
        /// null gives "". An argument that itself contains '|' comes out of GetSeparateArgs as
        /// several arguments on the receiving side.
        /// </summary>
        private static string GetSerializedArgs(string[] args)
        {
            if (args == null)
            {
                return "";
            }

            StringBuilder serialized = new StringBuilder();
            bool first = true;
            foreach (string arg in args)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    serialized.Append('|');
                }
                serialized.Append(arg);
            }

            return serialized.ToString();
        }

        /// <summary>
        /// Reverse of GetSerializedArgs. WndProc only calls it for non-empty text.
        /// </summary>
        private static string[] GetSeparateArgs(string serializedArgs)
        {
            return serializedArgs.Split('|');
        }

        #endregion

        #region Processing
        /// <summary>
        /// Applies command-line arguments to this window and returns false only when
        /// ShowNewReportWizard does. Switches are applied in argument order. Then the file named by
        /// the last -F, -P or bare argument is opened, credentials of the command-line provider are
        /// cached, and the resulting window is brought forward. -R and -W only see a provider set
        /// by an -L that comes earlier in the list.
        /// </summary>
        internal bool ProcessCommandLine(string[] args)
        {
            MainForm formToShow = this;
            IDataProvider commandLineDataProvider = null;
            bool forceDataProvider = false;
            bool payNow = false;
            string strFilename = string.Empty;

            // A single "@path" argument reads that file, splits its text on the space character
            // into new arguments and recurses; a file holding "-Fa.rpt -P" becomes two arguments.
            // The split uses only the space character.
            if (args.Length == 1 && args[0].StartsWith("@"))
            {
                string fileLines = System.IO.File.ReadAllText(args[0].Substring(1));
                return ProcessCommandLine(fileLines.Split(' '));
            }

            for (int i = 0; i < args.Length; i++)
            {
                string strArg = args[i];
                if ((strArg.IndexOfAny(new char[] { '-', '/' }) == 0) &&
                    (strArg.Length >= 2))
                {
                    // -PAYNOW, in any case, is checked before the letter switch, because its
                    // second character P would otherwise match Print. It only takes effect if a
                    // file gets opened.
                    if (string.Compare(strArg.Substring(1), "PAYNOW", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        payNow = true;
                        continue;
                    }

                    // Any other second character is cast to the enum, and characters with no
                    // member fall through the switch with no effect. A bare "-" or "/" is shorter
                    // than two characters and is taken as a file name by the else branch.
                    CommandLineOption option = (CommandLineOption)((byte)strArg[1]);
                    switch (option)
                    {
                        case CommandLineOption.AliasReportLibrary:
                            // -A takes "alias=source;alias2=source2" and registers each alias for
                            // a data source name. Sets without '=' are skipped, and any text after
                            // a second '=' is ignored.
                            string[] aliasSets = strArg.Substring(2).Split(';');

                            foreach (string set in aliasSets)
                            {
                                string[] nameParts = set.Split('=');
                                if (nameParts.Length < 2)
                                {
                                    continue;
                                }
                                string aliasName = nameParts[0].Trim();
                                string dataSourceName = nameParts[1].Trim();
                                DataSourceRegistry.Current.RegisterAlias(aliasName, dataSourceName);
                            }

                            break;

                        case CommandLineOption.ReportLibrary:
                            string strLibName = strArg.Substring(2);
                            // The form "Nice name;Provider.Type;configuration" creates and
                            // registers a new provider. It also forces that provider onto the
                            // opened report through forceDataProvider, which is passed to
                            // OpenFile. With no ';' the text is looked up by name in the
                            // registry instead.
                            if (strLibName.Contains(";"))
                            {
                                int index = strLibName.IndexOf(';');
                                int index2 = strLibName.IndexOf(';', index + 1);

                                // index cannot be -1 here because Contains found a ';'. A missing
                                // second ';' makes the loop skip this argument altogether.
                                if (index == -1 || index2 == -1)
                                {
                                    continue;
                                }

                                // Example: "-LMy data;Ns.Provider;server=x" gives the name "My
                                // data", the provider type "Ns.Provider" and the configuration
                                // "server=x". Only the first two semicolons split, so the
                                // configuration may contain more of them.
                                string strNiceName = strLibName.Substring(0, index).Trim();
                                string strProviderName = strLibName.Substring(index + 1, index2 - (index + 1)).Trim();
                                string strConfiguration = strLibName.Substring(index2 + 1).Trim();

                                Type type = TypeHelper.GetType(strProviderName);

                                // The type must load and implement IDataProvider. If not, no
                                // provider is created, forceDataProvider stays false, and
                                // commandLineDataProvider keeps its earlier value.
                                if ((type != null) && (typeof(IDataProvider).IsAssignableFrom(type)))
                                {
                                    commandLineDataProvider = Activator.CreateInstance(type) as IDataProvider;
                                    if (commandLineDataProvider != null)
                                    {
                                        commandLineDataProvider.Configuration = strConfiguration;
                                        commandLineDataProvider.Name = strNiceName;
                                        DataSourceRegistry.Current.Add(commandLineDataProvider);
                                        forceDataProvider = true;
                                    }
                                }
                            }
                            else
                            {
                                // Whatever the registry indexer returns for this name becomes the
                                // provider used by later switches and by OpenFile.
                                commandLineDataProvider =
                                    DataSourceRegistry.Current[strLibName];
                            }

                            break;

                        // -F and -P both only record the file to open; this method starts no
                        // printing for -P.
                        case CommandLineOption.Filename:
                        case CommandLineOption.Print:
                            strFilename = strArg.Substring(2);

                            break;

                        case CommandLineOption.Environment:
                            // -R takes "name=value", or just "name" for an empty value, and sets
                            // that attribute on the command-line provider, or on the active one
                            // when no -L came earlier. It is skipped when the surface has no
                            // active provider, or when the text has more than one '=' and so
                            // splits into more than two parts.
                            string[] strParts = strArg.Substring(2).Split('=');
                            if (((strParts.Length != 1) && (strParts.Length != 2)) ||
                                (designSurface.ActiveDataProvider == null))
                            {
                                continue;
                            }

                            SetAttributesFromCommandLine(commandLineDataProvider ?? ActiveDataProvider, strParts);
                            break;
                        case CommandLineOption.Wizard:
                            // -W takes "group,type" as two integers for the new-report wizard.
                            // int.Parse throws on text that is not a number, and that exception
                            // leaves ProcessCommandLine. If the wizard reports false, the
                            // remaining arguments are not processed and false is returned.
                            string[] strWizardParts = strArg.Substring(2).Split(',');
                            if (strWizardParts.Length != 2)
                            {
                                continue;
                            }

                            int nPageGroupID = int.Parse(strWizardParts[0]);
                            int nPageTypeID = int.Parse(strWizardParts[1]);
                            if (ShowNewReportWizard(ref formToShow, commandLineDataProvider, nPageGroupID,
                                nPageTypeID) == false)
                            {
                                return false;
                            }

                            break;
                        // -H brings this window forward and runs the surface's About command.
                        case CommandLineOption.ShowHelpAbout:
                            BringToFrontOfAll();
                            designSurface.InvokeCommand("About", null);

                            break;

                    }
                }
                else
                {
                    // Any argument that does not start with - or / is taken as the file name,
                    // replacing an earlier one.
                    strFilename = strArg;
                }
            }

            if (!String.IsNullOrEmpty(strFilename))
            {
                // Opens with the command-line provider, which is null without -L. OpenFile may
                // return this window, another existing or new window, or null when another user
                // holds the lock. -PAYNOW runs on this window's surface even when the file opened
                // in another window.
                IReportFile reportFile = ReportFileIOFactory.CreateReportFile(strFilename, commandLineDataProvider);
                formToShow = OpenFile(commandLineDataProvider, forceDataProvider, reportFile);

                if (payNow)
                {
                    designSurface.InvokeCommand("PayNow", null);
                }
            }

            // Runs even when no provider was given; CacheDataProviderCredentials ignores anything
            // that is not IAuthenticated.
            CacheDataProviderCredentials(commandLineDataProvider);

            // While the startup page shows, the command-line provider also becomes this window's
            // active provider.
            if (_bDesignerComponentsHidden && commandLineDataProvider != null)
            {
                ActiveDataProvider = commandLineDataProvider;
            }

            // formToShow is null when a wizard window was closed or OpenFile refused a locked
            // file; then nothing is brought forward.
            if (formToShow != null)
            {
                formToShow.BringToFrontOfAll();
            }

            return true;
        }

        /// <summary>
        /// Stores the provider's credentials in the shared cache under its Name, but only when the
        /// provider implements IAuthenticated and returns credentials that are not null.
        /// </summary>
        private static void CacheDataProviderCredentials(IDataProvider dataProvider)
        {
            IAuthenticated authenticated = dataProvider as IAuthenticated;
            if (authenticated != null)
            {
                ICredentials credentials = authenticated.GetCredentials();
                if (credentials != null)
                {
                    DataSourceCredentialCache.Current.SetCredentials(dataProvider.Name, credentials);
                }
            }
        }

        /// <summary>
        /// Creates the Attributes collection if it is missing, then updates an existing attribute
        /// or adds a new one. Parts {"Company","2"} set Company to "2", and {"Company"} sets it to
        /// an empty string.
        /// </summary>
        private static void SetAttributesFromCommandLine(IDataProvider dataProvider, string[] strParts)
        {
            string attributeName = strParts[0];
            string attributeValue = (strParts.Length > 1) ? strParts[1] : "";

            if (dataProvider.Attributes == null)
            {
                dataProvider.Attributes = new Sage.Query.Engine.Attributes();
            }

            IAttribute att;
            if (dataProvider.Attributes.Contains(attributeName))
            {
                att = dataProvider.Attributes[attributeName];
            }
            else
            {
                att = new Sage.Query.Engine.Attribute {Name = attributeName};
                dataProvider.Attributes.Add(att);
            }

            att.Value = attributeValue;
        }

        /// <summary>
        /// Runs the new-report wizard for a group and type id. If this window can be reused, it
        /// runs here. Otherwise a new window gets the provider, or this window's provider when none
        /// is given, and is closed again, with formToShow set to null, when the command returns
        /// false or is cancelled. Returns false only when this window's command returns false or a
        /// cancel reaches the outer catch; a cancelled wizard in a new window still returns true.
        /// </summary>
        private bool ShowNewReportWizard(ref MainForm formToShow, IDataProvider dataProvider, int iGroup, int iType)
        {
            bool create = true;

            try
            {
                if (CanReuseForm)
                {
                    ActiveDataProvider = dataProvider;

                    BringToFrontOfAll();
                    // Only an explicit bool false counts as a refusal; any other result lets the
                    // method report success.
                    object commandResult = InvokeCommand(Commands.NewReport, new int[] { iGroup, iType });
                    if (commandResult is bool)
                    {
                        if ((bool)commandResult == false)
                        {
                            create = false;
                        }
                    }
                }
                else
                {
                    formToShow = WindowTrackerForm.Active.CreateForm();
                    formToShow.ActiveDataProvider = dataProvider != null ? dataProvider : this.ActiveDataProvider;

                    formToShow.BringToFrontOfAll();
                    try
                    {
                        object commandResult = formToShow.InvokeCommand(Commands.NewReport,
                            new int[] { iGroup, iType });
                        if (commandResult is bool)
                        {
                            if ((bool)commandResult == false)
                            {
                                formToShow.Close();
                                formToShow = null;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        if (formToShow != null)
                        {
                            formToShow.Close();
                        }
                        formToShow = null;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                create = false;
            }

            return create;
        }


        /// <summary>
        /// Opens reportFile and returns the window that shows it. A window already tracked for the
        /// file is returned, and package files are opened again in it. A file locked by another
        /// user shows a message and returns null. Otherwise this window is used when CanReuseForm
        /// allows it, or a new one is created. A failed load closes that window, or resets this one
        /// through Close_Click, and rethrows.
        /// </summary>
        private MainForm OpenFile(IDataProvider dataProvider, bool forceDataProvider, IReportFile reportFile)
        {
            MainForm form = WindowTrackerForm.Active.GetExistingForm(reportFile);
            if (form == null)
            {
                // Only lockable files are checked. The tracker returns the name of the user
                // holding the lock, and a name that is null or empty lets the open go ahead.
                if (reportFile.CanLock())
                {
                    string lockingUserName = WindowTrackerForm.Active.GetLockingUserName(reportFile.GetFullFileName());

                    if (!string.IsNullOrEmpty(lockingUserName))
                    {
                        BringToFrontOfAll();
                        MessageBox.Show(this, string.Format(Properties.Resources.ErrorFileLockedByUser, lockingUserName),
                            Properties.Resources.ErrorOpeningFile,
                            MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
                        return null;
                    }
                }

                // The provider is applied only when given, so null keeps the target window's
                // current provider.
                MainForm formToShow = CanReuseForm ? this : WindowTrackerForm.Active.CreateForm();
                if (dataProvider != null)
                {
                    formToShow.ActiveDataProvider = dataProvider;
                }

                // The static override makes the report take this provider while it loads. The
                // finally below clears it on every exit, so it does not carry over to later opens.
                // It is set only for the -L form with semicolons.
                if (forceDataProvider)
                {
                    Sage.Reporting.Engine.Model.Report.OverrideDataProviderInstance = dataProvider;
                }

                // If the surface aborts a load, the handler closes the loading window's report
                // through Close_Click. It is added once per window.
                formToShow.designSurface.LoadAbort -= formToShow.designSurface_LoadAbort;
                formToShow.designSurface.LoadAbort += formToShow.designSurface_LoadAbort;
                try
                {
                    // Files that ReportReader recognises in the older designer format go through
                    // the Import command instead of Open.
                    if (ReportReader.IsOldReportDesignerFile(reportFile.GetFullFileName()))
                    {
                        formToShow.designSurface.InvokeCommand(DesignSurface.Commands.Import, reportFile);
                    }
                    else
                    {
                        formToShow.designSurface.InvokeCommand(DesignSurface.Commands.Open, reportFile);
                    }
                    // isPackage is true when the extension contains
                    // FileTypeDetails.FileExtensions[6], compared without regard to case.
                    bool isPackage = reportFile.GetFileExtension().ToLower().IndexOf(
                        FileTypeDetails.FileExtensions[6].ToLower()) >= 0;
                    IVFSProvider vfs = null;
                    IServiceProvider vfsServices = formToShow.designSurface.ActiveDataProvider as IServiceProvider;
                    if (vfsServices != null)
                    {
                        vfs = (IVFSProvider)vfsServices.GetService(typeof(IVFSProvider));
                    }

                    // Without a VFS provider, the load counts as failed when there is no report
                    // (unless the file is a package) or no primary report, and the
                    // OperationCanceledException runs the cleanup below. With a VFS provider this
                    // check is skipped.
                    if ((vfs == null) && ((formToShow.designSurface.Report == null && !isPackage) ||
                       (formToShow.designSurface.PrimaryReport == null)))
                    {
                        throw new OperationCanceledException();
                    }
                    
                    formToShow.dotNetBarManager.Items[Commands.WindowClose].Enabled = true;
                    formToShow.Show();
                    formToShow.ShowDesignComponents(true);

                    CheckDataConnection(formToShow);

                    return formToShow;
                }
                catch (OperationCanceledException)
                {
                    // A cancelled or failed load leaves no half-open window: an extra window is
                    // closed through the tracker, and this window goes back to the startup page
                    // through Close_Click. Both catch blocks rethrow.
                    if (formToShow != this)
                        WindowTrackerForm.Active.Close(formToShow);
                    else
                        Close_Click();
                    throw;
                }
                catch
                {
                    if (formToShow != this)
                        WindowTrackerForm.Active.Close(formToShow);
                    else
                        Close_Click();
                    throw;
                }
                finally
                {
                    if (forceDataProvider)
                    {
                        Sage.Reporting.Engine.Model.Report.OverrideDataProviderInstance = null;
                    }
                }
            }
            else
            {
                // For a file that is already open, only an extension equal to FileExtensions[6],
                // with the leading dot removed and case ignored, is opened again; other files just
                // return the existing window.
                if (reportFile.GetFileExtension().TrimStart('.').ToUpper() ==
                    FileTypeDetails.FileExtensions[6].ToUpper())
                {
                    form.designSurface.InvokeCommand(DesignSurface.Commands.Open, reportFile);
                }
                return form;
            }
        }

        /// <summary>
        /// Added in OpenFile. When the surface aborts a load, Close_Click resets this window.
        /// </summary>
        private void designSurface_LoadAbort(object sender, EventArgs e)
        {
            Close_Click();
        }

        /// <summary>
        /// Calls GetSchema on the report's provider with the report's query attributes, so any
        /// exception it throws reaches the caller right after opening. Does nothing when the form,
        /// surface, report or provider instance is missing.
        /// </summary>
        private void CheckDataConnection(MainForm form)
        {
            if (form == null ||form.designSurface == null)
            {
                return;
            }

            IReport report = form.designSurface.Report;
            if ((report != null) && (report.DataProviderInstance != null))
            {
                report.DataProviderInstance.GetSchema(report.QueryAttributes);
            }
        }

        #endregion

        /// <summary>
        /// Reads and writes the design surface's active provider; the form keeps no copy of its
        /// own.
        /// </summary>
        private IDataProvider ActiveDataProvider
        {
            get { return designSurface.ActiveDataProvider; }
            set { designSurface.ActiveDataProvider = value; }
        }

        private void designSurface_ReportPropertyChanged(object sender, EventArgs e)
        {
            this.UpdateTitle();
        }
        #endregion

        #region Event Handling

        #region Initialization
        /// <summary>
        /// Wires the window's events and services once. The DefinitionLoaded and
        /// ContainerLoadControl handlers are attached before Definition is assigned, so they are in
        /// place whenever the bar definition loads.
        /// </summary>
        private void OnInitialise()
        {
            Sage.UI.SchemeManager.Active.ColorSchemeChanged += SchemeManager_ColorSchemeChanged;
            this.OnInitialiseColorScheme();

            this.Load += Form_Load;
            dotNetBarManager.ItemClick += dotNetBarManager_ItemClick;
            dotNetBarManager.ContainerLoadControl += dotNetBarManager_ContainerLoadControl;
            dotNetBarManager.PopupOpen += dotNetBarManager_PopupOpen;
            dotNetBarManager.DefinitionLoaded += dotNetBarManager_DefinitionLoaded;

            // The Spanish (Spain) UI culture gets its own bar definition, and every other culture
            // uses the default one.
            if (Thread.CurrentThread.CurrentUICulture.Name == "es-ES")
                dotNetBarManager.Definition = Properties.Resources.mainform_dotnetbarmanager_es_ES;
            else
                dotNetBarManager.Definition = Properties.Resources.MainForm_dotNetBarManager;

            zoomSlider.ValueChanged += zoomSlider_ValueChanged;
            designSurface.DesignScaleChanged += designSurface_DesignScaleChanged;
            designSurface.BeforeInvokeCommand += designSurface_BeforeInvokeCommand;
            designSurface.AfterInvokeCommand += designSurface_AfterInvokeCommand;
            designSurface.FilenameChanged += designSurface_FilenameChanged;
            designSurface.ActiveDataProviderChanged += designSurface_ActiveDataProviderChanged;
            designSurface.ReportChanged += designSurface_ReportChanged;
            designSurface.ExecutionEngineStateChanged += designSurface_ExecutionEngineStateChanged;

            // Registered as these services, the form lets the surface call the status-bar methods
            // and CreateInstance and DestroyInstance below.
            designSurface.RegisterService(typeof(Sage.Reporting.Engine.UserInterface.IStatusBarService), this);
            designSurface.RegisterService(typeof(IDesignSurfaceHostService), this);

            ((IRefreshUI)designSurface).AddDotNetBarManager(dotNetBarManager);

            // Clipboard changes and selection changes both refresh the clipboard-related bar items
            // through RefreshClipboard. Either service may be absent, and then its handler is not
            // attached.
            IClipboardService clipboardService =
                designSurface.GetService(typeof(IClipboardService)) as IClipboardService;
            if (clipboardService != null)
            {
                clipboardService.Changed += RefreshClipboard;
            }

            System.ComponentModel.Design.ISelectionService selectionService =
                designSurface.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            if (selectionService != null)
            {
                selectionService.SelectionChanged += RefreshClipboard;
            }

            this.OnInitialiseFileExplorer();
            this.UpdateTitle();

            startupPage.Owner = this;

            StandardForm.RegisterDotNetBarManager(this.dotNetBarManager);

            // The size handler goes on the inner Sage.Designer.DesignSurface control when the
            // scrollable container holds one, otherwise on the container itself. It keeps the
            // total section height in the status bar current.
            Control scrollableControl = ((IScrollableContainer)designSurface).Control;
            foreach (Control control in scrollableControl.Controls)
            {
                if (control is Sage.Designer.DesignSurface)
                {
                    scrollableControl = control;
                    break;
                }
            }

            scrollableControl.SizeChanged += designSurface_SizeChanged;

            StandardForm.HelpFile = DesignSurface.GetHelpFilePath(this.ActiveDataProvider as IServiceProvider);

            // Last step, so the splash form stays up until the window is wired.
            Program.HideSplashForm();
        }

        private void SchemeManager_ColorSchemeChanged(object sender, EventArgs e)
        {
            this.OnInitialiseColorScheme();
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // Publishes this window's handle as a window property keyed by ProgramID, so that
            // later copies can find it in GetRunningInstance. OnClosed removes the property
            // again. If the property cannot be set, loading stops with an exception.
            if (Win32.SetProp(this.Handle, ProgramID, (int)this.Handle) == 0)
            {
                throw new ApplicationException("Could not set ProgramID.");
            }

            // Restores registry bounds and layout. Only after that is _bIsFullyLoaded set, which
            // allows SaveSettings to write. The explorer's provider is then pushed to the surface
            // as if the user had changed it.
            this.LoadSettings(true);
            _bIsFullyLoaded = true;

            fileExplorer_DataProviderChanged(this, new EventArgs());
        }

        #endregion
        /// <summary>
        /// Disables the Close, View and Designer items while the engine reports the
        /// PossiblyIncomplete step and enables them again for any other step. A null state changes
        /// nothing.
        /// </summary>
        private void designSurface_ExecutionEngineStateChanged(object sender, ExecutionEngineChangedEventArgs e)
        {
            ExecutionEngineState state = e.State;

            if (state == null)
                return;

            if (state.CurrentStep == ExecutionEngineState.Step.PossiblyIncomplete)
                this.EnableControlsAffectedByReportRenderingProcess(false);
            else
                this.EnableControlsAffectedByReportRenderingProcess(true);
        }

        /// <summary>
        /// Rendering can report state from another thread, so the method posts itself to the UI
        /// thread with BeginInvoke when that is needed.
        /// </summary>
        private void EnableControlsAffectedByReportRenderingProcess(bool show)
        {
            if (InvokeRequired)
                BeginInvoke((MethodInvoker)(() => this.EnableControlsAffectedByReportRenderingProcess(show)));
            else
            {
                dotNetBarManager.Items[Commands.WindowClose].Enabled = show;
                dotNetBarManager.Items[Commands.View].Enabled = show;
                dotNetBarManager.Items[Commands.Designer].Enabled = show;
            }
        }

        /// <summary>
        /// Keeps the lock indicator, designer visibility and FilenameChanged listeners in step with
        /// the loaded report. A null report is reported as no file.
        /// </summary>
        void designSurface_ReportChanged(object sender, EventArgs e)
        {
            this.UpdateStatusLocked();

            if (designSurface.Report != null && _bDesignerComponentsHidden)
            {
                ShowDesignComponents(true);
            }

            if (designSurface.Report == null)
            {
                OnFilenameChanged(null, false, null);
            }
            else
            {
                // Read-only comes from the ReadOnlyFile bit in the report's Flags.
                OnFilenameChanged(designSurface.FileName, (designSurface.Report.Flags & IReportFlags.ReadOnlyFile) == IReportFlags.ReadOnlyFile, designSurface.ReportFileInstance);
            }
        }
        private void OnInitialiseFileExplorer()
        {
            fileExplorer.NewClicked += fileExplorer_NewClicked;
            fileExplorer.OpenClicked += fileExplorer_OpenClicked;
            fileExplorer.DeleteClicked += fileExplorer_DeleteClicked;
            fileExplorer.PrintClicked += fileExplorer_PrintClicked;
            fileExplorer.PreviewClicked += fileExplorer_PreviewClicked;
            fileExplorer.DataSourcesClicked += fileExplorer_DataSourcesClicked;
            fileExplorer.DataProviderChanged += fileExplorer_DataProviderChanged;
        }

        /// <summary>
        /// Applies the active colour scheme to the bars, then swaps status-bar icons. Gray and
        /// Black bases get the grey or white section-height and location icons. Black also gets a
        /// white lock icon, and its bar background colour goes onto the startup page and the form.
        /// </summary>
        private void OnInitialiseColorScheme()
        {
            Sage.UI.SchemeManager sageScheme = Sage.UI.SchemeManager.Active;
            sageScheme.UpdateColorScheme(dotNetBarManager);

            if (sageScheme.ColorSchemeBase == System.Drawing.Color.Gray ||
                sageScheme.ColorSchemeBase == System.Drawing.Color.Black)
            {
                LabelItem item = dotNetBarManager.GetItem(Commands.StatusTotalSectionHeight, true) as LabelItem;
                if (item != null)
                {
                    item.Image = (sageScheme.ColorSchemeBase == System.Drawing.Color.Gray) ?
                        Properties.Resources.SectionHeightGrey : Properties.Resources.SectionHeightWhite;
                }

                item = dotNetBarManager.GetItem(Commands.StatusLocation, true) as LabelItem;
                if (item != null)
                {
                    item.Image = (sageScheme.ColorSchemeBase == System.Drawing.Color.Gray) ?
                        Properties.Resources.ResizeGrey : Properties.Resources.ResizeWhite;
                }
            }

            if (sageScheme.ColorSchemeBase == System.Drawing.Color.Black)
            {
                LabelItem item = dotNetBarManager.GetItem(Commands.StatusLocked) as LabelItem;
                if (item != null)
                {
                    item.Image = Properties.Resources.LockWhite;
                }
                startupPage.BackColor = sageScheme.ColorScheme.BarBackground;
                this.BackColor = sageScheme.ColorScheme.BarBackground;
            }

            if (sageScheme.ColorSchemeBase == System.Drawing.Color.Gray)
            {
                LabelItem item = dotNetBarManager.GetItem(Commands.StatusTotalSectionHeight, true) as LabelItem;
                if (item != null)
                {
                    item.Image = Properties.Resources.SectionHeightGrey;
                }

                item = dotNetBarManager.GetItem(Commands.StatusLocation, true) as LabelItem;
                if (item != null)
                {
                    item.Image = Properties.Resources.ResizeGrey;
                }
            }
        }

        private void UpdateTitle()
        {
            UpdateTitle(false);
        }

        /// <summary>
        /// Builds the caption from the "Preview -  " prefix, the file name, the quoted report name
        /// and the program name, leaving out missing parts. For file a.rpt holding report Sales in
        /// design view it reads a.rpt - "Sales" - then the program name; with no report only the
        /// program name remains. Preview reads ActualReport and design view reads Report.
        /// </summary>
        private void UpdateTitle(bool isPreview)
        {
            StringBuilder title = new StringBuilder();

            IReport report = isPreview ? designSurface.ActualReport : designSurface.Report;

            if (report != null)
            {
                if (isPreview)
                {
                    title.AppendFormat("{0} -  ", Properties.Resources.PreviewTitle);
                }

                if (designSurface.ReportFileInstance != null)
                {
                    try
                    {
                        // GetFileName can throw ArgumentException; the file part is then left out
                        // and the title is still built.
                        title.Append(designSurface.ReportFileInstance.GetFileName());
                    }
                    catch (ArgumentException) { }
                }

                if (!string.IsNullOrEmpty(report.Name))
                {
                    if (title.Length > 0)
                    {
                        title.Append(" - ");
                    }

                    title.AppendFormat("\"{0}\"", report.Name);
                }
            }

            if (title.Length > 0)
            {
                title.Append(" - ");
            }
            title.Append(Properties.Resources.ProgramName);

            this.Text = title.ToString();
        }

        /// <summary>
        /// Bar item clicks come here. Help links added by UpdateHelpMenuLinks, all named
        /// HelpMenuLink, run their menu item, and other items are dispatched by name through
        /// InvokeCommand. Exceptions are shown to the user instead of passing into DotNetBar.
        /// </summary>
        private void dotNetBarManager_ItemClick(object sender, EventArgs e)
        {
            try
            {
                BaseItem item = (BaseItem)sender;
                if (item.Name == Commands.HelpMenuLink)
                    this.HelpMenuLink_Click(item);
                else
                    InvokeCommand(item.Name, null);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Dispatches a command by name. A non-public instance method named command + "_Click" on
        /// this form wins; otherwise the design surface handles the command. "Open" calls
        /// Open_Click(args), while a name with no such method goes to designSurface.InvokeCommand.
        /// After a local Designer or Preview handler, the bars and title are set to match the
        /// surface's current mode. Exceptions from the local method arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal object InvokeCommand(string command, object args)
        {
            object result = null;
            System.Reflection.MethodInfo method = this.GetType().GetMethod(command + "_Click",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (method == null)
            {
                return designSurface.InvokeCommand(command, args);
            }

            // A method with exactly one parameter receives args; other methods are invoked with an
            // empty argument array.
            if (method.GetParameters().Length == 1)
            {
                result = method.Invoke(this, new object[] { args });
            }
            else
            {
                result = method.Invoke(this, new object[0]);
            }

            if (command == Commands.Designer || command == Commands.Preview)
            {
                if (designSurface.IsPreview)
                {
                    UpdateView(false);
                    UpdateTitle(true);
                }
                else
                {
                    UpdateView(true);
                    UpdateTitle(false);
                }
                RefreshView();
            }

            return result;
        }

        /// <summary>
        /// Unwraps nested TargetInvocationException, as produced by the reflective calls in
        /// InvokeCommand, and shows the innermost message. OperationCanceledException stands for a
        /// user cancel and shows nothing.
        /// </summary>
        internal void HandleException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                HandleException(e.InnerException);
                return;
            }

            if (!(e is OperationCanceledException))
            {
                MessageBox.Show(this, e.Message, Properties.Resources.ProgramName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Close_Click runs on every tracked window, which closes the extra windows and resets the
        /// last one. If a single window remains and it is on the startup page, it is closed as
        /// well. A window whose surface declines to drop its report keeps the designer and stays
        /// open.
        /// </summary>
        private void Exit_Click()
        {
            CloseAll_Click();

            if (WindowTrackerForm.Active.Forms.Count == 1 &&
                WindowTrackerForm.Active.Forms[0]._bDesignerComponentsHidden)
            {
                WindowTrackerForm.Active.Forms[0].Close();
            }
        }

        /// <summary>
        /// Hands the hosted controls to DotNetBar when it loads a container: the zoom slider and
        /// the status picture box go into their status-bar containers, and the file explorer into
        /// its dock container. Containers with other names stay empty.
        /// </summary>
        private void dotNetBarManager_ContainerLoadControl(object sender, EventArgs e)
        {
            ControlContainerItem containerItem = sender as ControlContainerItem;
            if (containerItem != null)
            {
                switch (containerItem.Name)
                {
                    case Containers.ZoomSliderContainer:
                        containerItem.Control = zoomSlider;
                        break;
                    case Containers.StatusImage:
                        containerItem.Control = pictureBox;
                        break;
                }
                return;
            }

            DockContainerItem dockItem = sender as DockContainerItem;
            if (dockItem != null && dockItem.Name == Containers.FileExplorerContainer)
            {
                dockItem.Control = fileExplorer;
            }
        }

        /// <summary>
        /// After the bar definition loads, refreshes the surface's commands and toolbox, rebuilds
        /// recent files and adds buttons to the manager's item list. LoadSettings(true) restores
        /// bounds and the designer layout; ShowDesignComponents(false) then switches to the startup
        /// page and loads its layout. Colours are applied again and the default help items are
        /// recorded.
        /// </summary>
        private void dotNetBarManager_DefinitionLoaded(object sender, EventArgs e)
        {
            IRefreshUI refreshUI = designSurface;
            if (refreshUI != null)
            {
                refreshUI.RefreshView(dotNetBarManager);
                refreshUI.BuildToolBox(dotNetBarManager);
                refreshUI.RefreshToolBox(dotNetBarManager);
                BuildRecentFiles();
            }

            SetupToolBarCustomize();
            this.LoadSettings(true);
            ShowDesignComponents(false);
            this.OnInitialiseColorScheme();
            InitialiseHelpMenuItems();
        }

        private void SetupToolBarCustomize()
        {
            foreach (Bar bar in dotNetBarManager.Bars)
            {
                SetupToolBarCustomize(bar.Items);
            }
        }

        /// <summary>
        /// Adds a clone of each ButtonItem whose name is not yet in dotNetBarManager.Items, walking
        /// sub-items recursively. Only the exact ButtonItem type is cloned; items of other types
        /// are only searched for sub-items.
        /// </summary>
        private void SetupToolBarCustomize(SubItemsCollection items)
        {
            if (items == null)
            {
                return;
            }

            foreach (BaseItem item in items)
            {
                if (item.GetType() == typeof(ButtonItem) && !dotNetBarManager.Items.Contains(item.Name))
                {
                    dotNetBarManager.Items.Add(item.Clone() as BaseItem);
                }
                SetupToolBarCustomize(item.SubItems);
            }
        }

        #region Settings

        /// <summary>
        /// With all set to true, first restores Left, Top, Width, Height and WindowState from the
        /// registry and keeps the window on the screens. Then, in every case, it loads the layout
        /// file of the current mode and hides the DataSources item when data-source editing is off.
        /// Any exception is ignored, keeping what was applied before it.
        /// </summary>
        private void LoadSettings(bool all)
        {
            try
            {
                if (all)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(GeneralKey);
                    if (key != null)
                    {
                        object value = key.GetValue(LeftValue);
                        if (value != null)
                        {
                            this.Left = Convert.ToInt32(value);
                        }

                        value = key.GetValue(TopValue);
                        if (value != null)
                        {
                            this.Top = Convert.ToInt32(value);
                        }

                        value = key.GetValue(WidthValue);
                        if (value != null)
                        {
                            this.Width = Convert.ToInt32(value);
                        }

                        value = key.GetValue(HeightValue);
                        if (value != null)
                        {
                            this.Height = Convert.ToInt32(value);
                        }

                        value = key.GetValue(WindowStateValue);
                        if (value != null)
                        {
                            // WindowState is stored by name, for example "Maximized", because
                            // SaveSettings passes the enum to SetValue.
                            this.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), (string)value);
                        }

                        EnsureVisible();
                        key.Close();
                    }
                }

                string layoutFilename = GetLayoutFilename();
                if (System.IO.File.Exists(layoutFilename))
                {
                    dotNetBarManager.LoadLayout(layoutFilename);
                }

                if (!new Settings().DataSourceEditing)
                {
                    BaseItem item = dotNetBarManager.GetItem(Commands.DataSources, true);
                    if (item != null)
                    {
                        item.Visible = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings back a window whose stored bounds fall outside the screens, which are treated as
        /// a single row with the total width and the largest height. Two 1920x1080 screens give
        /// 3840 by 1080, so a Left of 4000 resets to 0 and a Width of 5000 shrinks to 3840. A
        /// minimized window is restored to normal first.
        /// </summary>
        private void EnsureVisible()
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }

            int totalWidth = 0;
            int maxHeight = 0;
            foreach (Screen screen in Screen.AllScreens)
            {
                totalWidth += screen.Bounds.Width;
                if (maxHeight < screen.Bounds.Height)
                {
                    maxHeight = screen.Bounds.Height;
                }
            }

            if (this.Left >= totalWidth || this.Left < 0)
            {
                this.Left = 0;
            }

            if (this.Top >= maxHeight || this.Top < 0)
            {
                this.Top = 0;
            }

            if (this.Width > totalWidth)
            {
                this.Width = totalWidth;
            }

            if (this.Height > maxHeight)
            {
                this.Height = maxHeight;
            }
        }

        /// <summary>
        /// With all set to true, writes RestoreBounds (the normal-size bounds, even when maximized)
        /// and the state to the registry; it always saves the current layout. If the designer is
        /// shown and the surface's SaveSettings returns true, both layout files are then deleted,
        /// so the next LoadSettings finds none to load. Does nothing before Form_Load finishes, and
        /// errors are ignored.
        /// </summary>
        private void SaveSettings(bool all)
        {
            if (!_bIsFullyLoaded)
            {
                return;
            }

            try
            {
                if (all)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(GeneralKey, true);
                    if (key == null)
                    {
                        key = Registry.CurrentUser.CreateSubKey(GeneralKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

                    key.SetValue(LeftValue, this.RestoreBounds.Left);
                    key.SetValue(TopValue, this.RestoreBounds.Top);
                    key.SetValue(WidthValue, this.RestoreBounds.Width);
                    key.SetValue(HeightValue, this.RestoreBounds.Height);
                    key.SetValue(WindowStateValue, this.WindowState);
                    key.Close();
                }

                dotNetBarManager.SaveLayout(GetLayoutFilename());

                if (!_bDesignerComponentsHidden && designSurface.SaveSettings())
                {
                    string layoutFilename = GetLayoutFilename(false);
                    if (System.IO.File.Exists(layoutFilename))
                    {
                        System.IO.File.Delete(layoutFilename);
                    }

                    layoutFilename = GetLayoutFilename(true);
                    if (System.IO.File.Exists(layoutFilename))
                    {
                        System.IO.File.Delete(layoutFilename);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        internal static string GetUserDataFolder()
        {
            return Folders.GetUserDataFolder("BririNo");
        }

        internal static string GetSharedDataFolder()
        {
            return Folders.GetSharedDataFolder("BririNo");
        }

        private string GetLayoutFilename()
        {
            return GetLayoutFilename(_bDesignerComponentsHidden);
        }

        /// <summary>
        /// true selects LayoutFilename and false selects DesignLayoutFilename, both in the per-user
        /// data folder.
        /// </summary>
        private string GetLayoutFilename(bool designComponentsHidden)
        {
            return System.IO.Path.Combine(GetUserDataFolder(),
                designComponentsHidden ? LayoutFilename : DesignLayoutFilename);
        }

        #endregion

        #region Status Bar

        /// <summary>
        /// The slider value is a percentage, so 150 becomes a scale of 1.5.
        /// designSurface_DesignScaleChanged writes the rounded percentage back; a scale of 0.756
        /// shows 76.
        /// </summary>
        private void zoomSlider_ValueChanged(object sender, EventArgs e)
        {
            UpdateStatusZoomLabel();
            designSurface.DesignScale = zoomSlider.Value / 100f;
        }

        private void designSurface_DesignScaleChanged(object sender, EventArgs e)
        {
            double zoom = Math.Round(designSurface.DesignScale * 100f, 0);
            zoomSlider.Value = (int)zoom;
        }

        /// <summary>
        /// Shows the slider value with a percent sign, such as "75%".
        /// </summary>
        private void UpdateStatusZoomLabel()
        {
            BaseItem item = dotNetBarManager.GetItem(Commands.StatusLabelZoom);
            item.Text = string.Format("{0}%", zoomSlider.Value);
        }

        /// <summary>
        /// The lock icon shows only with the designer visible and a read-only report. The status
        /// bar is laid out again only when the icon's visibility changes.
        /// </summary>
        private void UpdateStatusLocked()
        {
            LabelItem item = dotNetBarManager.GetItem(Commands.StatusLocked) as LabelItem;
            if (item != null)
            {
                bool isLocked = !_bDesignerComponentsHidden && designSurface.Report != null &&
                    ((designSurface.Report.Flags & IReportFlags.ReadOnlyFile) == IReportFlags.ReadOnlyFile);
                if (isLocked != item.Visible)
                {
                    item.Visible = isLocked;
                    dotNetBarManager.Bars[ToolBars.StatusBar].RecalcLayout();
                }
            }
        }

        /// <summary>
        /// Adds up the heights of visible sections on the current page, leaving out
        /// SuppressPrinting sections while previewing; visible heights 1.0 and 2.5 show 3.5,
        /// formatted by PointFConverter. A total of zero, or no current page, clears the text.
        /// </summary>
        private void UpdateStatusTotalSectionHeight()
        {
            LabelItem item = null;
            if (dotNetBarManager?.Items?.Count > 0)
            {
                item = dotNetBarManager.GetItem(Commands.StatusTotalSectionHeight) as LabelItem;
            }

            if (item != null)
            {
                float totalHeight = 0f;
                if (designSurface.CurrentPage != null)
                {
                    foreach (ISection section in designSurface.CurrentPage.Sections.OfType<ISection>())
                    {
                        if (section.Visible && (!designSurface.IsPreview || !section.SuppressPrinting))
                        {
                            totalHeight += section.Dimension.Height;
                        }
                    }
                }

                if (totalHeight == 0f)
                {
                    item.Text = string.Empty;
                }
                else
                {
                    item.Text = PointFConverter.Format(totalHeight, designSurface.Report as IElementDiscoveryService);
                }
            }
        }

        #endregion

        private void RefreshClipboard(object sender, EventArgs e)
        {
            RefreshClipboard();
        }

        /// <summary>
        /// Skipped once Dispose has started.
        /// </summary>
        private void RefreshClipboard()
        {
            if (_bDisposing)
            {
                return;
            }

            IRefreshUI refreshUI = designSurface;
            if (refreshUI != null)
            {
                refreshUI.RefreshClipboard(dotNetBarManager);
            }
        }

        /// <summary>
        /// Refreshes a top-level menu just before it opens, so its items reflect the surface's
        /// state at that moment. Menus other than these six names are left alone.
        /// </summary>
        private void dotNetBarManager_PopupOpen(object sender, PopupOpenEventArgs e)
        {
            ButtonItem item = sender as ButtonItem;
            if (item == null)
            {
                return;
            }

            IRefreshUI refreshUI = designSurface;
            switch (item.Name)
            {
                case "File":
                    if (refreshUI != null)
                    {
                        refreshUI.RefreshFile(dotNetBarManager);
                    }
                    break;
                case "Edit":
                    RefreshClipboard();
                    break;
                case "View":
                    RefreshView();
                    break;
                case "Objects":
                    if (refreshUI != null)
                    {
                        refreshUI.RefreshToolBox(dotNetBarManager);
                    }
                    break;
                case "Sections":
                    if (refreshUI != null)
                    {
                        refreshUI.RefreshSections(dotNetBarManager);
                    }
                    break;
                case "Format":
                    if (refreshUI != null)
                    {
                        refreshUI.RefreshFormat(dotNetBarManager);
                    }
                    break;
            }
        }

        /// <summary>
        /// Detaches the click handler from the old recent-file buttons, lets the surface rebuild
        /// the list, then attaches the handler to each new button, so no button gets it twice.
        /// Nothing happens when the RecentFiles item is missing.
        /// </summary>
        private void BuildRecentFiles()
        {
            ButtonItem recentFiles = (ButtonItem)dotNetBarManager.GetItem("RecentFiles", true);
            if (recentFiles == null)
            {
                return;
            }

            foreach (ButtonItem subItem in recentFiles.SubItems)
            {
                subItem.Click -= RecentFileButton_Click;
            }

            IRefreshUI refreshUI = designSurface;
            if (refreshUI != null)
            {
                refreshUI.BuildRecentFiles(dotNetBarManager);

                foreach (ButtonItem subItem in recentFiles.SubItems)
                {
                    subItem.Click += RecentFileButton_Click;
                }
            }
        }

        /// <summary>
        /// The button text is used as the file name.
        /// </summary>
        private void RecentFileButton_Click(object sender, EventArgs e)
        {
            string strFilename = ((ButtonItem)sender).Text;
            RecentFile_Click(strFilename);
        }

        /// <summary>
        /// Opens a recent file, also reachable as the RecentFile command, and shows the designer in
        /// the window that received it. Returns that window, or null when the file was locked.
        /// </summary>
        private object RecentFile_Click(object args)
        {
            MainForm form = RecentFile_ClickWorker(args);
            if (form != null)
            {
                form.Show();
                form.ShowDesignComponents(true);
            }
            return form;
        }

        /// <summary>
        /// The report file is built with the explorer's provider, while OpenFile gets the active
        /// provider without forcing it. Recent files, and Print and Preview with a file name, go
        /// through here.
        /// </summary>
        private MainForm RecentFile_ClickWorker(object args)
        {
            IReportFile reportFile = ReportFileIOFactory.CreateReportFile(args as string, fileExplorer.DataProviderInstance);
            return OpenFile(ActiveDataProvider, false, reportFile);
        }

        private void RefreshView()
        {
            IRefreshUI refreshUI = designSurface;
            if (refreshUI != null)
            {
                refreshUI.RefreshView(dotNetBarManager);
            }
        }

        private bool IsBarVisible(Bar bar)
        {
            return bar.Visible || bar.BarState == eBarState.AutoHide;
        }

        /// <summary>
        /// Catches surface commands that need window handling. Open and NewReport run here, and the
        /// surface's own handling is cancelled even if they throw. Print and Preview are taken over
        /// only when the argument is a file name, so the plain commands still reach the surface.
        /// Close switches back to the designer view instead. Any other command only refreshes the
        /// title.
        /// </summary>
        private void designSurface_BeforeInvokeCommand(object sender, CancelInvokeCommandEventArgs e)
        {
            switch (e.Name)
            {
                case DesignSurface.Commands.Open:
                    try
                    {
                        Open_Click(e.Args);
                    }
                    finally
                    {
                        e.Cancel = true;
                    }
                    break;
                case DesignSurface.Commands.NewReport:
                    try
                    {
                        New_Click(e.Args);
                    }
                    finally
                    {
                        e.Cancel = true;
                    }
                    break;
                case DesignSurface.Commands.Print:
                    string strPrintFile = e.Args as string;
                    if (string.IsNullOrEmpty(strPrintFile))
                    {
                        break;
                    }
                    try
                    {
                        Print_Click(strPrintFile);
                    }
                    finally
                    {
                        e.Cancel = true;
                    }
                    break;
                case DesignSurface.Commands.Preview:
                    string strPreviewFile = e.Args as string;
                    if (string.IsNullOrEmpty(strPreviewFile))
                    {
                        break;
                    }
                    try
                    {
                        Preview_Click(strPreviewFile);
                    }
                    finally
                    {
                        e.Cancel = true;
                        RefreshView();
                    }
                    break;
                case DesignSurface.Commands.Close:
                    try
                    {
                        designSurface.InvokeCommand(DesignSurface.Commands.Designer, null);
                    }
                    finally
                    {
                        e.Cancel = true;
                    }
                    break;
                default:
                    UpdateTitle();
                    break;
            }
        }

        /// <summary>
        /// Applies mode visibility, then shows NewParent, NewReport, NewTemplate and NewBatchReport
        /// only on the welcome page.
        /// </summary>
        private void UpdateView(bool defaultVisibility, bool isWelcomePage)
        {
            this.UpdateView(defaultVisibility);

            ButtonItem item;
            string[] buttons = { Commands.NewParent, Commands.NewReport, Commands.NewTemplate, Commands.NewBatchReport };
            foreach (string buttonName in buttons)
            {
                item = dotNetBarManager.GetItem(buttonName, true) as ButtonItem;
                if (item != null)
                {
                    item.Visible = isWelcomePage;
                }
            }
        }

        /// <summary>
        /// Walks the public fields of DesignSurface.Commands and sets the visibility of each
        /// matching button. In design mode a command is visible unless the surface reports it
        /// disabled; in preview it takes defaultVisibility. A ViewAttribute on the field overrides
        /// both with its IsPreview or IsDesigner flag. Items that are not ButtonItem are left
        /// alone, and the bars and surface are laid out again at the end.
        /// </summary>
        private void UpdateView(bool defaultVisibility)
        {
            ButtonItem item = null;

            foreach (System.Reflection.FieldInfo info in typeof(DesignSurface.Commands).GetFields())
            {
                // Only string values are processed; other constants give null and are skipped.
                string strId = info.GetRawConstantValue() as string;

                if ((!string.IsNullOrEmpty(strId)))
                {
                    bool bVisible = defaultVisibility;

                    item = dotNetBarManager.GetItem(strId, true) as ButtonItem;

                    if (!designSurface.IsPreview)
                    {
                        bVisible = !designSurface.IsFeatureDisabled(strId);
                    }
                    object[] attributes = info.GetCustomAttributes(typeof(ViewAttribute), true);
                    if (attributes.Length == 1)
                    {
                        ViewAttribute viewAttribute = attributes[0] as ViewAttribute;
                        if (viewAttribute != null)
                        {
                            bVisible = designSurface.IsPreview ?
                                viewAttribute.IsPreview : viewAttribute.IsDesigner;
                        }
                    }

                    if (item != null)
                    {
                        item.Visible = bVisible;
                    }
                }
            }

            this.RefreshPage(true);
        }

        /// <summary>
        /// Runs after the surface has handled a command. Switching view updates bars and title and
        /// brings the designer back when leaving preview. Save, SaveAs and Open rebuild the recent
        /// files, and DataSources refreshes the explorer.
        /// </summary>
        private void designSurface_AfterInvokeCommand(object sender, InvokeCommandEventArgs e)
        {
            switch (e.Name)
            {
                case DesignSurface.Commands.Preview:
                case DesignSurface.Commands.Designer:
                    if (designSurface.IsPreview)
                    {
                        UpdateView(false);
                        UpdateTitle(true);
                    }
                    else
                    {
                        UpdateView(true);
                        UpdateTitle(false);
                        ShowDesignComponents(true);
                    }
                    RefreshView();
                    break;
                case DesignSurface.Commands.Save:
                case DesignSurface.Commands.SaveAs:
                case DesignSurface.Commands.Open:
                    BuildRecentFiles();
                    break;
                case DesignSurface.Commands.DataSources:
                    fileExplorer.Refresh();
                    break;
            }
        }

        /// <summary>
        /// If designSurface.Abort() returns true the close is cancelled; otherwise settings are
        /// saved before closing. An exception also cancels the close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (designSurface.Abort())
                {
                    e.Cancel = true;
                }
                else
                {
                    this.SaveSettings(true);
                }
                base.OnClosing(e);
            }
            catch
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Undoes what OnInitialise and Form_Load registered: the window property used to find this
        /// instance, both bar-manager registrations, and the handler on the static colour-scheme
        /// event, which would otherwise keep the form referenced.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Win32.RemoveProp(this.Handle, ProgramID);
            ((IRefreshUI)designSurface).RemoveDotNetBarManager(dotNetBarManager);

            Sage.UI.StandardForm.UnregisterDotNetBarManager(dotNetBarManager);
            Sage.UI.SchemeManager.Active.ColorSchemeChanged -= SchemeManager_ColorSchemeChanged;

            base.OnClosed(e);
        }

        /// <summary>
        /// Title and listeners follow the new file name; read-only comes from the report's flags.
        /// </summary>
        private void designSurface_FilenameChanged(object sender, EventArgs e)
        {
            UpdateTitle();

            bool isReadOnlyFile = designSurface.Report != null &&
                ((designSurface.Report.Flags & IReportFlags.ReadOnlyFile) == IReportFlags.ReadOnlyFile);
            OnFilenameChanged(designSurface.FileName, isReadOnlyFile, designSurface.ReportFileInstance);
        }

        /// <summary>
        /// Starts a new report here when CanReuseForm allows it, otherwise in a new window that
        /// takes this window's provider. ProcessInvokeCommandResult closes that window on cancel or
        /// error, so its designer is shown only if it still exists.
        /// </summary>
        private void New_Click(object args)
        {
            if (CanReuseForm)
            {
                designSurface.InvokeCommand(DesignSurface.Commands.NewReport, args);
                ShowDesignComponents(true);
            }
            else
            {
                MainForm formToShow = WindowTrackerForm.Active.CreateForm();
                formToShow.ActiveDataProvider = ActiveDataProvider;
                ProcessInvokeCommandResult(formToShow, DesignSurface.Commands.NewReport, args);
                if (!formToShow.IsDisposed)
                    formToShow.ShowDesignComponents(true);
            }
        }

        /// <summary>
        /// True when this window may take a new or opened report. On the startup page it always
        /// may. In the designer it may only when nothing is modified, a loaded report has a file
        /// instance, and that file does not exist on disk. An unmodified report from a file that
        /// exists on disk gives false, so the next open goes to a new window.
        /// </summary>
        private bool CanReuseForm
        {
            get
            {
                if (!_bDesignerComponentsHidden)
                {
                    if ((designSurface.Report != null && designSurface.ReportFileInstance == null) ||
                        ((designSurface.ReportFileInstance != null && designSurface.ReportFileInstance.FileExists()) || designSurface.Modified))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Decides what to open: an IReportFile as given, a non-empty string as a file of the
        /// explorer's provider, and otherwise a dialog, namely the provider's VFS dialog when it
        /// offers IVFSProvider or else the standard dialog with the surface's filter. Cancel throws
        /// OperationCanceledException, and a missing file throws FileNotFoundException. Batch
        /// reports open in a separate batch editor; anything else goes through OpenFile.
        /// </summary>
        private void Open_Click(object args)
        {
            try
            {
                IReportFile reportFile = null;
                if (args is IReportFile)
                {
                    reportFile = args as IReportFile;
                }
                else
                {
                    string strFilename = args as string;
                    if (!string.IsNullOrEmpty(strFilename))
                    {
                        IDataProvider dataProvider = fileExplorer.DataProviderInstance;
                        reportFile = ReportFileIOFactory.CreateReportFile(strFilename, dataProvider);
                    }
                }

                if (reportFile == null)
                {
                    IVFSProvider vfs = null;
                    IDataProvider dataProvider = fileExplorer.DataProviderInstance;
                    IServiceProvider vfsServices = dataProvider as IServiceProvider;
                    if (vfsServices != null)
                    {
                        vfs = (IVFSProvider)vfsServices.GetService(typeof(IVFSProvider));
                    }
                    if (vfs == null)
                    {
                        using (OpenFileDialog dlgOpen = new OpenFileDialog())
                        {

                            string filter = designSurface.GetOpenFilter(false);
                            dlgOpen.Filter = filter;
                            dlgOpen.CheckFileExists = true;
                            dlgOpen.CheckPathExists = true;
                            if (dlgOpen.ShowDialog(Form.ActiveForm) != DialogResult.OK)
                            {
                                throw new OperationCanceledException();
                            }
                            reportFile = ReportFileIOFactory.CreateReportFile(dlgOpen.FileName, dataProvider);
                        }
                    }
                    else
                    {
                        VFSOpenFileDialogSync vfdSync = new VFSOpenFileDialogSync(vfs, null);
                        if (vfdSync.ShowDialog(Form.ActiveForm) != DialogResult.OK)
                        {
                            throw new OperationCanceledException();
                        }
                        reportFile = ReportFileIOFactory.CreateReportFile(vfdSync.Filename, dataProvider);
                    }

                    args = reportFile.GetFullFileName();
                }

                if (String.IsNullOrEmpty(reportFile.GetFullFileName()) || !reportFile.FileExists())
                    throw new System.IO.FileNotFoundException();

                if (BatchReportFile.IsBatchReport(reportFile.GetFileName()))
                {
                    BatchReportEditorForm batchedit = new BatchReportEditorForm();

                    if (ActiveDataProvider != null)
                        batchedit.DataProvider = ActiveDataProvider.Name;

                    batchedit.ShowDataSourceDropDown = true;

                    batchedit.LoadFile(reportFile);
                    batchedit.Show();
                    return;
                }

                // OpenFile returns null for a locked file, and the null-conditional then skips
                // bringing anything forward.
                OpenFile(ActiveDataProvider, false, reportFile)?.BringToFrontOfAll();
                RefreshView();
            }
            finally
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Runs a command on a new window and shows it. A cancel closes the window without a
        /// message; any other error shows a message under the window's title and closes the window.
        /// Nothing is rethrown.
        /// </summary>
        private void ProcessInvokeCommandResult(MainForm form, string command, object args)
        {
            try
            {
                form.designSurface.InvokeCommand(command, args);
                form.Show();
            }
            catch (OperationCanceledException)
            {
                WindowTrackerForm.Active.Close(form);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                    form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

                WindowTrackerForm.Active.Close(form);
            }
        }

        /// <summary>
        /// Without a file name, prints the current report. With one, opens the file through
        /// RecentFile_ClickWorker and prints from that window.
        /// </summary>
        private void Print_Click(object args)
        {
            if (string.IsNullOrEmpty(args as string))
            {
                designSurface.InvokeCommand(DesignSurface.Commands.Print, null);
            }
            else
            {
                MainForm form = RecentFile_ClickWorker(args);
                if (form == null)
                {
                    return;
                }
                form.designSurface.InvokeCommand(DesignSurface.Commands.Print, null);

                // A window opened for the print closes again; this window, reused, stays.
                if (!form.IsDisposed && form != this)
                    WindowTrackerForm.Active.Close(form);
            }
        }

        /// <summary>
        /// Without a file name, previews the current report; with one, opens the file and previews
        /// it in its window. On failure this window is set back to design view before rethrowing,
        /// so the bars do not stay in preview state.
        /// </summary>
        private void Preview_Click(object args)
        {
            try
            {
                if (string.IsNullOrEmpty(args as string))
                {
                    designSurface.InvokeCommand(DesignSurface.Commands.Preview, null);
                }
                else
                {
                    MainForm form = RecentFile_ClickWorker(args);
                    if (form == null)
                    {
                        return;
                    }
                    form.designSurface.InvokeCommand(DesignSurface.Commands.Preview, null);
                    if (!form.IsDisposed)
                    {
                        form.Show();
                        form.ShowDesignComponents(true);
                    }
                }
            }
            catch
            {
                this.UpdateView(true);
                this.UpdateTitle(false);
                RefreshView();
                throw;
            }
        }

        /// <summary>
        /// Like New_Click for Import, except that a new window does not take this window's provider
        /// and has its designer shown before the command as well as after it.
        /// </summary>
        private void Import_Click()
        {
            if (CanReuseForm)
            {
                designSurface.InvokeCommand(DesignSurface.Commands.Import, null);
                ShowDesignComponents(true);
            }
            else
            {
                MainForm formToShow = WindowTrackerForm.Active.CreateForm();
                formToShow.ShowDesignComponents(true);
                ProcessInvokeCommandResult(formToShow, DesignSurface.Commands.Import, null);
                if (!formToShow.IsDisposed)
                    formToShow.ShowDesignComponents(true);
            }
        }

        /// <summary>
        /// Resets the window when its report closes. With several tracked windows this one simply
        /// closes. The last window instead asks the surface to save its report and, if allowed,
        /// clears both reports, shows the startup page, and resets the title and file listeners.
        /// Leaving preview first restores the design buttons and shows the New buttons.
        /// </summary>
        private void Close_Click()
        {
            if (designSurface.IsPreview)
            {
                UpdateView(true, true);
            }

            if (WindowTrackerForm.Active.Forms.Count > 1)
            {
                Close();
                return;
            }

            if (designSurface.SaveExisting())
            {
                designSurface.ActualReport = null;
                designSurface.Report = null;
                ShowDesignComponents(false);
                UpdateTitle();
                OnFilenameChanged(null, false, null);
            }
        }

        private bool IsFeatureDisabled(string command)
        {
            return designSurface.IsFeatureDisabled(command);
        }

        /// <summary>
        /// With show set to true, features the surface disables stay hidden. Otherwise each item
        /// takes the value of show, except the Designer item, whose visibility is changed only
        /// while the surface is in preview.
        /// </summary>
        private void ShowCommands(string[] commands, bool show)
        {
            foreach (string command in commands)
            {
                BaseItem item = dotNetBarManager.GetItem(command, true);
                if (item != null)
                {
                    if (show && IsFeatureDisabled(command))
                    {
                        item.Visible = false;
                    }
                    //make sure the preview and designer tabs are available in the Designer UI
                    else if (!(item.Name == DesignSurface.Commands.Designer) || designSurface.IsPreview)
                        item.Visible = show;
                }
            }
        }

        /// <summary>
        /// Switches between the designer (show is true) and the startup page (false), returning
        /// early when already in that mode. It saves the current mode's layout (not the registry),
        /// flips the flag so GetLayoutFilename picks the other file, updates commands and the lock
        /// icon, shows the side dock sites only on the startup page, and finally loads the new
        /// mode's layout.
        /// </summary>
        private void ShowDesignComponents(bool show)
        {
            if (_bDesignerComponentsHidden == !show)
            {
                return;
            }

            // Must run before the flag flips, or the current layout would be saved under the other
            // mode's file.
            this.SaveSettings(false);

            _bDesignerComponentsHidden = !show;

            this.ShowCommands(DesignComponentCommands, show);
            this.UpdateStatusLocked();

            if (!show)
            {
                designSurface.Visible = false;
            }
            else
            {
                startupPage.Visible = false;
            }

            barLeftDockSite.Visible = !show;
            barRightDockSite.Visible = !show;

            zoomSlider.Visible = show;

            if (!show)
            {
                Bar fileExplorerBar = dotNetBarManager.Bars[ToolBars.FileExplorer];
                if (fileExplorerBar != null)
                {
                    fileExplorerBar.Visible = true;
                }
            }

            this.RefreshPage(show);

            this.LoadSettings(false);
        }

        /// <summary>
        /// Lays out the main menu and status bar again, then shows the surface or the startup page.
        /// For the surface, drawing is suspended with WM_SETREDRAW while its size is set to zero
        /// and it is made visible; then drawing resumes and a full repaint is requested, so the
        /// steps in between are not painted.
        /// </summary>
        private void RefreshPage(bool show)
        {
            if (dotNetBarManager.Bars.Contains(ToolBars.MainMenu))
            {
                dotNetBarManager.Bars[ToolBars.MainMenu].RecalcLayout();
            }

            if (dotNetBarManager.Bars.Contains(ToolBars.StatusBar))
            {
                dotNetBarManager.Bars[ToolBars.StatusBar].RecalcLayout();
            }

            const int WM_SETREDRAW = 11;
            if (show)
            {
                MainForm.SendMessage(designSurface.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
                designSurface.BeginUpdate();

                designSurface.Width = 0;
                designSurface.Height = 0;
                designSurface.Visible = show;
                designSurface.EndUpdate();
                MainForm.SendMessage(designSurface.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                designSurface.Invalidate();
            }
            else
            {
                startupPage.Refresh();
                startupPage.Visible = true;
            }
        }

        private void DataSources_Click()
        {
            designSurface.InvokeCommand(DesignSurface.Commands.DataSources, null);
            fileExplorer.Refresh();
        }

        /// <summary>
        /// Works on a copy of the tracker's list, because Close_Click can close windows and change
        /// that list during the loop.
        /// </summary>
        private void CloseAll_Click()
        {
            WindowTrackerForm trackerForm = WindowTrackerForm.Active;
            MainForm[] forms = new MainForm[trackerForm.Forms.Count];
            trackerForm.Forms.CopyTo(forms);

            foreach (MainForm form in forms)
            {
                form.Close_Click();
            }
        }

        /// <summary>
        /// Asks the surface to save the existing report. A refusal cancels the close and switches
        /// the surface back to the designer view, and then FormClosing handlers are not raised. The
        /// |= keeps a cancel set earlier.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel |= !designSurface.SaveExisting();
            if (!e.Cancel)
                base.OnFormClosing(e);
            else
                designSurface.InvokeCommand(DesignSurface.Commands.Designer, null);
        }

        /// <summary>
        /// Sends Save to each tracked window through that window's own InvokeCommand.
        /// </summary>
        private void SaveAll_Click()
        {
            foreach (MainForm form in WindowTrackerForm.Active.Forms)
            {
                form.InvokeCommand(DesignSurface.Commands.Save, null);
            }
        }

        private void fileExplorer_DataSourcesClicked(object sender, EventArgs e)
        {
            designSurface.InvokeCommand(DesignSurface.Commands.DataSources, null);
        }

        /// <summary>
        /// Goes through the surface, so designSurface_BeforeInvokeCommand sees a file name and
        /// calls Preview_Click. Errors are shown and not thrown.
        /// </summary>
        private void fileExplorer_PreviewClicked(object sender, EventArgs e)
        {
            try
            {
                string strFilename = fileExplorer.GetSelectedFile();
                if (strFilename != null)
                {
                    designSurface.InvokeCommand(DesignSurface.Commands.Preview, strFilename);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Goes through the surface, so designSurface_BeforeInvokeCommand sees a file name and
        /// calls Print_Click. Errors are shown and not thrown.
        /// </summary>
        private void fileExplorer_PrintClicked(object sender, EventArgs e)
        {
            try
            {
                string strFilename = fileExplorer.GetSelectedFile();
                if (strFilename != null)
                {
                    designSurface.InvokeCommand(DesignSurface.Commands.Print, strFilename);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Deletes the selected report after the user confirms. A report whose information has the
        /// Fixed attribute set to true cannot be deleted, and any error while reading that
        /// information also cancels the delete, without a message.
        /// </summary>
        private void fileExplorer_DeleteClicked(object sender, EventArgs e)
        {
            string strFilename = fileExplorer.GetSelectedFile();
            if (strFilename == null)
            {
                return;
            }

            IReportFile reportFile = ReportFileIOFactory.CreateReportFile(strFilename, fileExplorer.DataProviderInstance);
            try
            {
                ReportInformation info = ReportInformationManager.Current.GetInformation(reportFile.GetFullFileName());

                if (info != null)
                {
                    object val = info.GetAttribute("Fixed");
                    if (val != null && (bool)val)
                    {
                        MessageBox.Show(this, Properties.Resources.ErrorCantDeleteFixedReport,
                                        Properties.Resources.TitleDeleteFile,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        reportFile = null;
                    }
                }
            }
            catch
            {
                reportFile = null;
            }

            if (reportFile != null)
            {
                if (MessageBox.Show(this,
                    string.Format(Properties.Resources.QuestionConfirmDeleteFile, reportFile.GetFileName()),
                    Properties.Resources.TitleConfirmDelete, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    reportFile.DeleteFile();
                    fileExplorer.RemoveSelectedNode();
                }
            }
        }

        private void fileExplorer_NewClicked(object sender, EventArgs e)
        {
            try
            {
                designSurface.InvokeCommand(DesignSurface.Commands.NewReport, null);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Opens the selected file through the surface, and so through Open_Click, then checks this
        /// window's data connection. A cancelled open resets this window through Close_Click.
        /// </summary>
        private void fileExplorer_OpenClicked(object sender, EventArgs e)
        {
            try
            {

                string strFilename = fileExplorer.GetSelectedFile();
                if (strFilename != null)
                {
                    designSurface.InvokeCommand(DesignSurface.Commands.Open, strFilename);
                    CheckDataConnection(this);
                }
            }
            catch (OperationCanceledException)
            {
                Close_Click();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Makes the explorer's chosen provider active when it is registered. Shows the
        /// NewBatchReport button when no provider is active or the provider supports batch reports,
        /// then rebuilds the help menu for the explorer's provider.
        /// </summary>
        private void fileExplorer_DataProviderChanged(object sender, EventArgs e)
        {
            if ((fileExplorer.DataProvider != null) && ((DataSourceRegistry.Current.Contains(fileExplorer.DataProvider))))
            {
                designSurface.ActiveDataProvider = DataSourceRegistry.Current[fileExplorer.DataProvider];
            }

            bool enabled = designSurface.ActiveDataProvider == null ||
                ReportFeatures.IsFeatureEnabled(Features.HasBatchReportSupport, designSurface.ActiveDataProvider);
            SetButtonVisibility(Commands.NewBatchReport, enabled);

            this.UpdateHelpMenuLinks();
        }

        private void SetButtonVisibility(string command, bool isVisible)
        {
            BaseItem item = dotNetBarManager.GetItem(command);
            if (item != null)
                item.Visible = isVisible;
        }


        /// <summary>
        /// Passes the surface's provider to the explorer; both branches give the explorer the
        /// surface's value, null included.
        /// </summary>
        private void designSurface_ActiveDataProviderChanged(object sender, EventArgs e)
        {
            if (designSurface.ActiveDataProvider != null)
            {
                fileExplorer.DataProviderInstance = designSurface.ActiveDataProvider;
            }
            else
            {
                fileExplorer.DataProviderInstance = null;
            }
        }

        #region Context Help

        /// <summary>
        /// Remembers whichever of the three fixed help items exist in the definition, so
        /// UpdateHelpMenuLinks can hide them while a provider supplies its own links.
        /// </summary>
        private void InitialiseHelpMenuItems()
        {
            BaseItem defaultHelpItem = dotNetBarManager.GetItem("AskSage");

            if (defaultHelpItem != null)
                _oDefaultHelpMenuLinks.Add(defaultHelpItem);

            defaultHelpItem = dotNetBarManager.GetItem("AskBririNoIndex");

            if (defaultHelpItem != null)
                _oDefaultHelpMenuLinks.Add(defaultHelpItem);

            defaultHelpItem = dotNetBarManager.GetItem("ReportDesignRequest");

            if (defaultHelpItem != null)
                _oDefaultHelpMenuLinks.Add(defaultHelpItem);

            UpdateHelpMenuLinks();
        }

        /// <summary>
        /// Removes and disposes the links added last time, then asks the explorer's provider for an
        /// IMenuConfiguration. Without one, the default help items are shown. With one, they are
        /// hidden and the provider's items are inserted at the position of the AskSage item, the
        /// first starting a new group. Each new button is named HelpMenuLink and keeps its
        /// IMenuItem in Tag for HelpMenuLink_Click.
        /// </summary>
        private void UpdateHelpMenuLinks()
        {
            BaseItem helpmenu = dotNetBarManager.GetItem("Help");

            //first we want to delete any existing help menu items that we may have added before
            foreach (BaseItem item in _oHelpMenuLinks)
            {
                helpmenu.SubItems.Remove(item);
                item.Dispose();
            }

            _oHelpMenuLinks.Clear();

            //get the additional menu items
            IMenuConfiguration menuConfiguration = null;
            IServiceProvider serviceProvider = fileExplorer.DataProviderInstance as IServiceProvider;

            if (serviceProvider != null)
                menuConfiguration = (IMenuConfiguration)serviceProvider.GetService(typeof(IMenuConfiguration));

            if (menuConfiguration == null)//if we don't have additional menu items then make sure the default ones are visible
            {
                foreach (BaseItem defaultItem in _oDefaultHelpMenuLinks)
                    defaultItem.Visible = true;
            }
            else //we have a menu configuration so set the default menu items to be invisible and add the additional ones.
            {
                foreach (BaseItem defaultItem in _oDefaultHelpMenuLinks)
                    defaultItem.Visible = false;

                IMenuItem[] additionalItems = menuConfiguration.GetAdditionalMenuItems(MenuType.HelpMenu);

                bool first = true;
                // The index is read before any insertion and increased after each one, so the new
                // items keep the provider's order ahead of AskSage.
                int index = helpmenu.SubItems.IndexOf(dotNetBarManager.GetItem("AskSage"));

                foreach (IMenuItem item in additionalItems)
                {
                    ButtonItem newItem = new ButtonItem();
                    newItem.Name = "HelpMenuLink";

                    if (item.Icon != null)
                        newItem.Icon = item.Icon;

                    if (item.Image != null)
                        newItem.Image = item.Image;

                    newItem.Text = item.Text;

                    if (first)
                    {
                        newItem.BeginGroup = true;
                        first = false;
                    }

                    newItem.Tag = item;

                    helpmenu.SubItems.Insert(index, newItem);
                    _oHelpMenuLinks.Add(newItem);
                    index++;
                }
            }
        }

        /// <summary>
        /// Runs the IMenuItem kept in Tag, and does nothing when there is none. Failures are
        /// wrapped with a fixed message and reach HandleException through
        /// dotNetBarManager_ItemClick.
        /// </summary>
        private void HelpMenuLink_Click(BaseItem sender)
        {
            if (sender == null)
                return;

            IMenuItem menuItem = sender.Tag as IMenuItem;

            if (menuItem == null)
                return;

            try
            {
                menuItem.Click();
            }
            catch (Exception e)
            {
                throw new Exception("Error processing help menu link.", e);
            }
        }

        #endregion

        #region Window Menu

        /// <summary>
        /// This form's InvokeCommand finds Close_Click under the name Close, so that method runs
        /// instead of the surface's Close command.
        /// </summary>
        private void WindowClose_Click()
        {
            this.InvokeCommand(DesignSurface.Commands.Close, null);
        }

        #endregion

        private void designSurface_SizeChanged(object sender, EventArgs e)
        {
            this.UpdateStatusTotalSectionHeight();
        }

        /// <summary>
        /// Cancel button in the status bar; SetAllowCancel controls whether it is visible.
        /// </summary>
        private void Cancel_Click()
        {
            designSurface.Abort();
        }
        #endregion

        #region IDesignSurfaceHostService Members

        /// <summary>
        /// Wraps a MainForm for the surface's host service. Show forces the bar definition to load
        /// if needed and switches to the designer only when the surface has a file name, then shows
        /// the window.
        /// </summary>
        internal class DesignSurfaceHost : IDesignSurfaceHost
        {
            public MainForm Form;

            DesignSurface IDesignSurfaceHost.DesignSurface
            {
                get { return Form.designSurface; }
            }

            void IDesignSurfaceHost.Show()
            {
                if (!string.IsNullOrEmpty(Form.designSurface.FileName))
                {
                    if (!Form.dotNetBarManager.IsDefinitionLoaded)
                        Form.dotNetBarManager.ForceDefinitionLoad();
                    Form.ShowDesignComponents(true);
                }
                Form.Show();
            }
        }

        /// <summary>
        /// Creates a tracked window on the startup page for the surface to use; DestroyInstance
        /// closes it through the tracker.
        /// </summary>
        IDesignSurfaceHost IDesignSurfaceHostService.CreateInstance()
        {
            DesignSurfaceHost h = new DesignSurfaceHost();
            h.Form = WindowTrackerForm.Active.CreateForm();
            h.Form.ShowDesignComponents(false);
            return h;
        }

        void IDesignSurfaceHostService.DestroyInstance(IDesignSurfaceHost instance)
        {
            WindowTrackerForm.Active.Close(((DesignSurfaceHost)instance).Form);
        }

        #endregion

        #region IStatusBarService Members

        /// <summary>
        /// Raises FilenameChanged with the current file. A null name, false and a null file mean
        /// that no report is open.
        /// </summary>
        protected virtual void OnFilenameChanged(string filename, bool isReadOnly, IReportFile reportFile)
        {
            if (FilenameChanged != null)
            {
                FilenameChanged(this, new FilenameChangedEventArgs(filename, isReadOnly, reportFile));
            }
        }

        public event FilenameChangedEventHandler FilenameChanged;

        /// <summary>
        /// Page number and page count are cached, so the label is rebuilt only when one of them
        /// changes; UpdateStatusPage formats them with the PageNofM resource.
        /// </summary>
        void Sage.Reporting.Engine.UserInterface.IStatusBarService.SetCurrentPage(int page)
        {
            if (page != _iCurrentPageCount)
            {
                _iCurrentPageCount = page;
                UpdateStatusPage();
            }
        }

        void Sage.Reporting.Engine.UserInterface.IStatusBarService.SetPageCount(int count)
        {
            if (count != _iPageCount)
            {
                _iPageCount = count;
                UpdateStatusPage();
            }
        }

        /// <summary>
        /// Puts an image in the status picture box, sized to the image, or clears it for null. Sets
        /// the wait cursor on every call, even when the same image is passed again. An animation
        /// started earlier is stopped before the image changes.
        /// </summary>
        void Sage.Reporting.Engine.UserInterface.IStatusBarService.SetImage(System.Drawing.Image image)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (pictureBox.Image == image)
            {
                return;
            }

            if (_oAnimatedImage != null)
            {
                if (_oImageAnimatorFrameChangeHandler != null)
                {
                    pictureBox.Image = null;
                    System.Drawing.ImageAnimator.StopAnimate(this._oAnimatedImage, this._oImageAnimatorFrameChangeHandler);
                    _oImageAnimatorFrameChangeHandler = null;
                }
                _oAnimatedImage = null;
            }

            if (image != null)
            {
                pictureBox.Width = image.Width;
                pictureBox.Height = image.Height;
                pictureBox.WaitOnLoad = true;
                pictureBox.Image = image;
            }
            else
            {
                pictureBox.Image = null;
            }
            pictureBox.Update();
        }

        /// <summary>
        /// Shows or hides the Cancel button. The status bar is laid out again only when its
        /// visibility changes.
        /// </summary>
        void Sage.Reporting.Engine.UserInterface.IStatusBarService.SetAllowCancel(bool allow)
        {

            ButtonItem bi = dotNetBarManager.GetItem(Commands.Cancel, true) as ButtonItem;
            if (bi != null && bi.Visible != allow)
            {
                bi.Visible = allow;
                dotNetBarManager.Bars[ToolBars.StatusBar].RecalcLayout();
            }
        }

        #endregion

        public string GetHelpFilePath()
        {
            return DesignSurface.GetHelpFilePath(ActiveDataProvider as IServiceProvider);
        }

        #region Implementation

        /// <summary>
        /// Last values passed to SetPageCount and SetCurrentPage.
        /// </summary>
        private int _iPageCount;
        private int _iCurrentPageCount;
        /// <summary>
        /// Animation state of the status image; SetImage stops ImageAnimator with these values
        /// before replacing the picture.
        /// </summary>
        private System.Drawing.Image _oAnimatedImage = null;
        private EventHandler _oImageAnimatorFrameChangeHandler = null;


        /// <summary>
        /// Help links added from the provider's menu configuration, removed again by each
        /// UpdateHelpMenuLinks, and the fixed help items hidden while such links exist.
        /// </summary>
        private List<BaseItem> _oHelpMenuLinks = new List<BaseItem>();
        private List<BaseItem> _oDefaultHelpMenuLinks = new List<BaseItem>();

        #endregion

        #region IStatusBarService Members

        /// <summary>
        /// Shows "x, y", or a blank label when both values are empty, writing the label only when
        /// its text differs. Ignored once the bar manager is disposed.
        /// </summary>
        void Sage.Designer.Model.IStatusBarService.SetLocation(string x, string y)
        {
            if (dotNetBarManager.IsDisposed)
            {
                return;
            }

            LabelItem item = dotNetBarManager.GetItem(Commands.StatusLocation, true) as LabelItem;
            if (item != null)
            {
                string locationText;
                if (string.IsNullOrEmpty(x) && string.IsNullOrEmpty(y))
                {
                    locationText = string.Empty;
                }
                else
                {
                    locationText = string.Format("{0}, {1}", x, y);
                }

                if (item.Text != locationText)
                {
                    item.Text = locationText;
                }
            }
        }

        /// <summary>
        /// Same pattern for width and height, formatted with the DimensionWH resource.
        /// </summary>
        void Sage.Designer.Model.IStatusBarService.SetDimension(string width, string height)
        {
            if (dotNetBarManager.IsDisposed)
            {
                return;
            }

            LabelItem item = dotNetBarManager.GetItem(Commands.StatusLabel, true) as LabelItem;
            if (item != null)
            {
                string dimensions;
                if (string.IsNullOrEmpty(width) && string.IsNullOrEmpty(height))
                {
                    dimensions = string.Empty;
                }
                else
                {
                    dimensions = string.Format(Properties.Resources.DimensionWH, width, height);
                }

                if (item.Text != dimensions)
                {
                    item.Text = dimensions;
                }
            }
        }

        #endregion

        /// <summary>
        /// Moves the animated image to its next frame and asks the picture box to repaint through
        /// BeginInvoke.
        /// </summary>
        private void ImageAnimator_FrameChangedHandler(object sender, System.EventArgs e)
        {
            if (this._oAnimatedImage != null)
            {
                System.Drawing.ImageAnimator.UpdateFrames();
                pictureBox.Image = _oAnimatedImage;
                pictureBox.BeginInvoke(new MethodInvoker(pictureBox.Update));
            }
        }

        /// <summary>
        /// Can be called off the UI thread; it then posts itself with BeginInvoke. On the UI thread
        /// it writes the label from the cached values, so a current page of 3 and a count of 10 are
        /// formatted through PageNofM.
        /// </summary>
        private void UpdateStatusPage()
        {
            Cursor.Current = Cursors.WaitCursor;
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.UpdateStatusPage), null);
            }
            else
            {
                LabelItem item = dotNetBarManager.GetItem(Commands.StatusPageLabel, true) as LabelItem;
                if (item != null)
                {
                    item.Text = string.Format(Properties.Resources.PageNofM, _iCurrentPageCount, _iPageCount);
                }
            }
        }
    }
}
