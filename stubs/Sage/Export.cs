// Stand-in for the maker's reporting engine's export (a renderer, not rebuilt): it loads a report
// in the plain XML format and writes its name, printed sections, attributes and criteria in the
// format asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Sage.Reporting.Engine.Model;

namespace Sage.Reporting.Engine.Integration
{
    public enum ExportType { Html, Text, Xml, Csv }

    [Flags]
    public enum ExportFlags { None = 0, HtmlNoImageRepository = 1 }

    public static class ServiceIdentifiers
    {
        public static readonly Guid Export = new Guid("5B0C6F0E-3A52-4C1B-9C55-2F1E8A9D7E01");
    }

    public interface IReportingEngineSite
    {
        object GetService(Guid identifier);
    }

    public interface IReportingEngineHost
    {
        object GetService(Guid identifier);
        IReportingEngineSite Site { get; set; }
    }

    public class ReportingEngine
    {
        /// <summary>Gives the host a site through which it reaches the engine's services.</summary>
        public void CreateInstance(IReportingEngineHost host)
        {
            host.Site = new EngineSite(host);
        }

        private class EngineSite : IReportingEngineSite
        {
            private readonly IReportingEngineHost _host;

            public EngineSite(IReportingEngineHost host)
            {
                _host = host;
            }

            public object GetService(Guid identifier)
            {
                return identifier == ServiceIdentifiers.Export ? new ExportService() : _host.GetService(identifier);
            }
        }
    }

    public class CriteriaCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    public interface IExportService
    {
        CriteriaCollection Criteria { get; }
        void SetAttribute(string name, object value);
        void Load(string fileName);
        void Run(ExportType type, string fileName, ExportFlags flags);
    }

    internal class ExportService : IExportService
    {
        private readonly List<KeyValuePair<string, object>> _attributes = new List<KeyValuePair<string, object>>();
        private Report _report;

        public CriteriaCollection Criteria { get; } = new CriteriaCollection();

        public void SetAttribute(string name, object value)
        {
            _attributes.RemoveAll(a => a.Key == name);
            _attributes.Add(new KeyValuePair<string, object>(name, value));
        }

        public void Load(string fileName)
        {
            _report = Sage.Xml.ReportXml.Load(fileName);
        }

        public void Run(ExportType type, string fileName, ExportFlags flags)
        {
            if (_report == null)
            {
                throw new InvalidOperationException("No report is loaded.");
            }
            List<Section> sections = _report.Sections.Where(s => s.Visible && !s.SuppressPrinting).ToList();
            Func<object, string> text = v => Convert.ToString(v, CultureInfo.InvariantCulture);
            StringBuilder output = new StringBuilder();
            switch (type)
            {
                case ExportType.Html:
                    Func<object, string> html = v => WebUtility.HtmlEncode(text(v));
                    output.Append("<html><head><title>").Append(html(_report.Name)).Append("</title></head><body><h1>").Append(html(_report.Name)).Append("</h1>");
                    foreach (var pair in new[] { Tuple.Create("Attributes", _attributes), Tuple.Create("Criteria", Criteria.ToList()) })
                    {
                        output.Append("<table class=\"").Append(pair.Item1.ToLower()).Append("\">");
                        pair.Item2.ForEach(a => output.Append("<tr><th>").Append(html(a.Key)).Append("</th><td>").Append(html(a.Value)).Append("</td></tr>"));
                        output.Append("</table>");
                    }
                    sections.ForEach(s => output.Append("<div class=\"section\" style=\"height:").Append(text(s.Dimension.Height)).Append(_report.Units).Append("\">").Append(html(s.Name)).Append("</div>"));
                    output.Append("</body></html>");
                    break;
                case ExportType.Xml:
                    output.Append(new XElement("report", new XAttribute("name", _report.Name),
                        _attributes.Select(a => new XElement("attribute", new XAttribute("name", a.Key), text(a.Value))),
                        Criteria.Select(c => new XElement("criterion", new XAttribute("name", c.Key), text(c.Value))),
                        sections.Select(s => new XElement("section", new XAttribute("name", s.Name), new XAttribute("height", text(s.Dimension.Height))))));
                    break;
                default:
                    string separator = type == ExportType.Csv ? "," : ": ";
                    output.AppendLine(type == ExportType.Csv ? "report" + separator + _report.Name : _report.Name);
                    _attributes.ForEach(a => output.AppendLine("attribute" + separator + a.Key + "=" + text(a.Value)));
                    Criteria.ForEach(c => output.AppendLine("criterion" + separator + c.Key + "=" + text(c.Value)));
                    sections.ForEach(s => output.AppendLine("section" + separator + s.Name + separator + text(s.Dimension.Height)));
                    break;
            }
            File.WriteAllText(fileName, output.ToString());
        }
    }
}
