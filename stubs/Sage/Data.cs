// Stand-in for the maker's query engine (Sage.Query.Engine): data sources, their attributes and
// the one provider type shipped here, backed by a folder of report files.
// The data-sources file (named by the appSetting "DataSourcesFile") reads:
//   <dataSources>
//     <dataSource name="Reports" type="Sage.Query.Engine.Model.DataProvider.FolderDataProvider" configuration="Reports">
//       <attribute name="HasBatchReportSupport" value="true" />
//     </dataSource>
//   </dataSources>
// A relative configuration is taken from the folder of that file. The per-source answers are
// attributes: HasBatchReportSupport, DisabledCommands ("Import;Print") and HelpLinks
// ("Text=command;Text2=command2").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Query.Engine.Model;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Services;

namespace Sage.Query.Engine.Model
{
    public interface IAttribute
    {
        string Name { get; set; }
        object Value { get; set; }
    }
}

namespace Sage.Query.Engine.Model.DataProvider
{
    public interface IDataProvider
    {
        string Name { get; set; }
        object Configuration { get; set; }
        Attributes Attributes { get; set; }
        object GetSchema(Attributes attributes);
    }

    /// <summary>A data source whose reports are the files in one folder.</summary>
    public class FolderDataProvider : IDataProvider, IServiceProvider, IReportConfigurationService, IMenuConfiguration
    {
        public string Name { get; set; }
        public object Configuration { get; set; }
        public Attributes Attributes { get; set; } = new Attributes();

        public string Folder
        {
            get { return Path.GetFullPath(Path.Combine(DataSourceRegistry.Current.Folder, Convert.ToString(Configuration))); }
        }

        /// <summary>The schema is the list of report files; a missing folder cannot be reached.</summary>
        public object GetSchema(Attributes attributes)
        {
            if (!Directory.Exists(Folder))
            {
                throw new DirectoryNotFoundException("The data source '" + Name + "' cannot be reached: folder '" + Folder + "' is missing.");
            }
            return Directory.GetFiles(Folder);
        }

        public string GetFilePath(PathType type, PathOperation operation, object context)
        {
            return Folder;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IMenuConfiguration))
            {
                return Attributes.Contains(MenuConfigurationNames.HelpLinks) ? this : null;
            }
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        public IMenuItem[] GetAdditionalMenuItems(MenuType type)
        {
            return Convert.ToString(Attributes[MenuConfigurationNames.HelpLinks].Value)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(link => link.Split(new[] { '=' }, 2))
                .Select(parts => (IMenuItem)new LinkMenuItem(parts[0], parts.Length > 1 ? parts[1] : parts[0]))
                .ToArray();
        }
    }
}

namespace Sage.Query.Engine
{
    public class Attribute : IAttribute
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class Attributes : IEnumerable
    {
        private readonly List<IAttribute> _list = new List<IAttribute>();

        public IAttribute this[string name]
        {
            get { return _list.FirstOrDefault(a => a.Name == name); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(IAttribute attribute)
        {
            _list.Add(attribute);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    public interface ICredentials
    {
    }

    public interface IAuthenticated
    {
        ICredentials GetCredentials();
    }

    public class DataSourceCredentialCache
    {
        private readonly Dictionary<string, ICredentials> _credentials = new Dictionary<string, ICredentials>();

        public static DataSourceCredentialCache Current { get; } = new DataSourceCredentialCache();

        public void SetCredentials(string name, ICredentials credentials)
        {
            _credentials[name] = credentials;
        }
    }

    public static class TypeHelper
    {
        /// <summary>Finds a type by its full name in the loaded assemblies, or null.</summary>
        public static Type GetType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
        }
    }

    /// <summary>
    /// The registered data sources, read from the data-sources file that the program's config names.
    /// </summary>
    public class DataSourceRegistry
    {
        private static DataSourceRegistry _current;
        private readonly List<IDataProvider> _providers = new List<IDataProvider>();
        private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>();

        public static DataSourceRegistry Current
        {
            get { return _current ?? (_current = new DataSourceRegistry(AppSettings.Get("DataSourcesFile"))); }
            set { _current = value; }
        }

        public DataSourceRegistry(string file)
        {
            FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file ?? "DataSources.xml");
            Folder = Path.GetDirectoryName(FileName);
            if (!File.Exists(FileName))
            {
                return;
            }
            foreach (XElement node in XDocument.Load(FileName).Root.Elements("dataSource"))
            {
                Type type = TypeHelper.GetType((string)node.Attribute("type"));
                IDataProvider provider = type == null ? null : Activator.CreateInstance(type) as IDataProvider;
                if (provider == null)
                {
                    continue;
                }
                provider.Name = (string)node.Attribute("name");
                provider.Configuration = (string)node.Attribute("configuration");
                provider.Attributes = provider.Attributes ?? new Attributes();
                foreach (XElement attribute in node.Elements("attribute"))
                {
                    provider.Attributes.Add(new Attribute { Name = (string)attribute.Attribute("name"), Value = (string)attribute.Attribute("value") });
                }
                Add(provider);
            }
        }

        public string FileName { get; private set; }
        public string Folder { get; private set; }

        /// <summary>The provider of that name or alias, or null.</summary>
        public IDataProvider this[string name]
        {
            get
            {
                string target;
                if (name != null && _aliases.TryGetValue(name, out target))
                {
                    name = target;
                }
                return _providers.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        public string[] RegisteredNames
        {
            get { return _providers.Select(p => p.Name).ToArray(); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(IDataProvider provider)
        {
            _providers.RemoveAll(p => string.Equals(p.Name, provider.Name, StringComparison.OrdinalIgnoreCase));
            _providers.Add(provider);
        }

        public void RegisterAlias(string alias, string name)
        {
            _aliases[alias] = name;
        }
    }

    public enum Features { HasBatchReportSupport }

    public static class ReportFeatures
    {
        /// <summary>A feature is enabled when the provider has that attribute set to true.</summary>
        public static bool IsFeatureEnabled(Features feature, IDataProvider provider)
        {
            IAttribute attribute = provider.Attributes == null ? null : provider.Attributes[feature.ToString()];
            return attribute != null && string.Equals(Convert.ToString(attribute.Value), "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public enum MenuType { HelpMenu }

    internal static class MenuConfigurationNames
    {
        public const string HelpLinks = "HelpLinks";
    }

    public interface IMenuConfiguration
    {
        IMenuItem[] GetAdditionalMenuItems(MenuType type);
    }

    public interface IMenuItem
    {
        System.Drawing.Icon Icon { get; }
        System.Drawing.Image Image { get; }
        string Text { get; }
        void Click();
    }

    /// <summary>A help link: clicking it starts its command (a web address or a program).</summary>
    internal class LinkMenuItem : IMenuItem
    {
        private readonly string _command;

        public LinkMenuItem(string text, string command)
        {
            Text = text;
            _command = command;
        }

        public System.Drawing.Icon Icon { get { return null; } }
        public System.Drawing.Image Image { get { return null; } }
        public string Text { get; private set; }

        public void Click()
        {
            System.Diagnostics.Process.Start(_command);
        }
    }
}
