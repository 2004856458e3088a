// Stand-in for the maker's report engine (Sage.Reporting.*): the report model, report files,
// settings and recent files. Reports are kept in one plain XML format (see Sage.Xml.ReportXml).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Designer.Model;
using Sage.Query.Engine;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Services;

namespace Sage.Reporting.Services
{
    /// <summary>
    /// The program's appSettings as its config file holds them now, so that a change applies
    /// while the program runs; a key the file lacks comes from the loaded configuration.
    /// </summary>
    public static class AppSettings
    {
        public static string Get(string key)
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XElement setting = File.Exists(file) ? XDocument.Load(file).Descendants("appSettings").Elements("add")
                .FirstOrDefault(a => (string)a.Attribute("key") == key) : null;
            return setting == null ? ConfigurationManager.AppSettings[key] : (string)setting.Attribute("value");
        }
    }

    public enum PathType { ReportingPath }

    public enum PathOperation { SaveReport }

    public interface IReportConfigurationService
    {
        string GetFilePath(PathType type, PathOperation operation, object context);
    }
}

namespace Sage.Reporting.Services.VFS
{
    /// <summary>A virtual file store; no provider shipped here serves one.</summary>
    public interface IVFSProvider
    {
    }

    public class VFSOpenFileDialogSync
    {
        public VFSOpenFileDialogSync(IVFSProvider provider, object context)
        {
        }

        public string Filename { get; private set; }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            throw new NotSupportedException("No virtual file store is available here.");
        }
    }
}

namespace Sage.Reporting.Engine.Model
{
    [Flags]
    public enum IReportFlags { None = 0, ReadOnlyFile = 1 }

    public interface IReport
    {
        string Name { get; set; }
        IReportFlags Flags { get; set; }
        IDataProvider DataProviderInstance { get; set; }
        Attributes QueryAttributes { get; }
    }

    public interface ISection
    {
        string Name { get; }
        bool Visible { get; }
        bool SuppressPrinting { get; }
        SizeF Dimension { get; }
    }

    public class Section : ISection
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool SuppressPrinting { get; set; }
        public SizeF Dimension { get; set; }
    }

    public class Report : IReport, IElementDiscoveryService
    {
        /// <summary>While set, every loaded report takes this provider.</summary>
        public static IDataProvider OverrideDataProviderInstance { get; set; }

        public string Name { get; set; }
        public IReportFlags Flags { get; set; }
        public IDataProvider DataProviderInstance { get; set; }
        public Attributes QueryAttributes { get; } = new Attributes();
        public string Units { get; set; } = "in";
        public List<Section> Sections { get; } = new List<Section>();
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
    }
}

namespace Sage.Reporting.Engine
{
    public interface IReportFile
    {
        string GetFullFileName();
        string GetFileName();
        string GetFileExtension();
        bool FileExists();
        bool CanLock();
        void DeleteFile();
    }

    /// <summary>A report file on disk.</summary>
    public class ReportFile : IReportFile
    {
        private readonly string _path;

        public ReportFile(string path)
        {
            _path = path ?? string.Empty;
        }

        public string GetFullFileName() { return _path; }
        public string GetFileName() { return Path.GetFileName(_path); }
        public string GetFileExtension() { return Path.GetExtension(_path); }
        public bool FileExists() { return File.Exists(_path); }
        public void DeleteFile() { File.Delete(_path); }

        /// <summary>Only an existing, writable file can be locked.</summary>
        public bool CanLock()
        {
            return FileExists() && (File.GetAttributes(_path) & FileAttributes.ReadOnly) == 0;
        }
    }

    public static class ReportFileIOFactory
    {
        /// <summary>A relative path is taken from the provider's report folder.</summary>
        public static IReportFile CreateReportFile(string path, IDataProvider provider)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new ReportFile(path);
            }
            IReportConfigurationService config = (provider as IServiceProvider)?.GetService(typeof(IReportConfigurationService)) as IReportConfigurationService;
            string folder = config == null ? string.Empty : config.GetFilePath(PathType.ReportingPath, PathOperation.SaveReport, null);
            return new ReportFile(Path.GetFullPath(Path.Combine(folder, path)));
        }
    }

    /// <summary>The extensions (without the dot) by kind: report, template, parent, batch,
    /// old designer report, layout and package.</summary>
    public static class FileTypeDetails
    {
        public static readonly string[] FileExtensions = { "rpx", "rtx", "rpp", "rbx", "rdf", "rlx", "rpk" };

        internal static bool Is(string fileName, int kind)
        {
            return string.Equals(Path.GetExtension(fileName ?? string.Empty).TrimStart('.'), FileExtensions[kind], StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class BatchReportFile
    {
        public static bool IsBatchReport(string fileName)
        {
            return FileTypeDetails.Is(fileName, 3);
        }
    }

    /// <summary>Per-user settings; DataSourceEditing comes from the program's config.</summary>
    public class Settings
    {
        internal static string Folder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sage", "Reporting");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string SettingsFile { get { return Path.Combine(Folder, "DataSourceSelected.txt"); } }

        public Settings()
        {
            DataSourceSelected = File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile).Trim() : string.Empty;
        }

        public bool DataSourceEditing
        {
            get { return !string.Equals(AppSettings.Get("DataSourceEditing"), "false", StringComparison.OrdinalIgnoreCase); }
        }

        public string DataSourceSelected { get; set; }

        public void Save()
        {
            File.WriteAllText(SettingsFile, DataSourceSelected ?? string.Empty);
        }
    }

    /// <summary>The last five report files opened or saved, newest first.</summary>
    public static class RecentFiles
    {
        private static string ListFile { get { return Path.Combine(Settings.Folder, "RecentFiles.txt"); } }

        public static string[] GetRecentFiles()
        {
            return File.Exists(ListFile) ? File.ReadAllLines(ListFile).Where(l => l.Length > 0).Take(5).ToArray() : new string[0];
        }

        internal static void Add(string fileName)
        {
            List<string> files = GetRecentFiles().Where(f => !string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)).ToList();
            files.Insert(0, fileName);
            File.WriteAllLines(ListFile, files.Take(5).ToArray());
        }
    }
}

namespace Sage.Reporting.Conversion
{
    public static class ReportReader
    {
        /// <summary>Old designer reports have their own extension.</summary>
        public static bool IsOldReportDesignerFile(string fileName)
        {
            return Sage.Reporting.Engine.FileTypeDetails.Is(fileName, 4);
        }
    }
}

namespace Sage.Reporting.Model
{
    public class ReportInformation
    {
        private readonly Dictionary<string, string> _attributes;

        internal ReportInformation(Dictionary<string, string> attributes)
        {
            _attributes = attributes;
        }

        /// <summary>The attribute's value, as a bool where it reads true or false, else null.</summary>
        public object GetAttribute(string name)
        {
            string value;
            if (!_attributes.TryGetValue(name, out value))
            {
                return null;
            }
            bool flag;
            return bool.TryParse(value, out flag) ? (object)flag : value;
        }
    }

    public class ReportInformationManager
    {
        public static ReportInformationManager Current { get; } = new ReportInformationManager();

        public ReportInformation GetInformation(string fileName)
        {
            return Sage.Reporting.Engine.BatchReportFile.IsBatchReport(fileName) ? null : new ReportInformation(Sage.Xml.ReportXml.Load(fileName).Attributes);
        }
    }

    public static class PointFConverter
    {
        /// <summary>A length in the report's units, for example "2.50 in".</summary>
        public static string Format(float value, IElementDiscoveryService discovery)
        {
            return string.Format("{0:0.00} {1}", value, discovery == null ? "in" : discovery.Units);
        }
    }
}

namespace Sage.Designer.Model
{
    public interface IElementDiscoveryService
    {
        string Units { get; }
    }

    public interface IStatusBarService
    {
        void SetLocation(string x, string y);
        void SetDimension(string width, string height);
    }
}
