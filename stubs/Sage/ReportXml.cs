// Stand-in for the maker's report engine: the one plain XML report format that the designer
// surface and the web service's export share.
//   <report name="Sales" units="in" width="8">
//     <attribute name="Fixed" value="true" />
//     <section name="Detail" height="1.5" visible="true" suppressPrinting="false" />
//   </report>
// A package holds reports in a <package> root; an old designer file is plain text lines
// "Report=name" and "Section=name,height".
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Reporting.Engine.Model;

namespace Sage.Xml
{
    public static class ReportXml
    {
        public static Report Load(string fileName)
        {
            if (Sage.Reporting.Conversion.ReportReader.IsOldReportDesignerFile(fileName))
            {
                return Import(fileName);
            }
            XElement root = XDocument.Load(fileName).Root;
            XElement node = root.Name == "package" ? root.Element("report") : root;
            if (node == null || node.Name != "report")
            {
                throw new InvalidDataException("'" + fileName + "' is not a report.");
            }
            Report report = new Report { Name = (string)node.Attribute("name") ?? string.Empty, Units = (string)node.Attribute("units") ?? "in" };
            float width = ReadFloat(node, "width", 8f);
            foreach (XElement attribute in node.Elements("attribute"))
            {
                report.Attributes[(string)attribute.Attribute("name")] = (string)attribute.Attribute("value");
            }
            foreach (XElement section in node.Elements("section"))
            {
                report.Sections.Add(new Section
                {
                    Name = (string)section.Attribute("name"),
                    Dimension = new System.Drawing.SizeF(width, ReadFloat(section, "height", 1f)),
                    Visible = (string)section.Attribute("visible") != "false",
                    SuppressPrinting = (string)section.Attribute("suppressPrinting") == "true"
                });
            }
            return report;
        }

        private static float ReadFloat(XElement node, string name, float fallback)
        {
            string value = (string)node.Attribute(name);
            return value == null ? fallback : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void Save(Report report, string fileName)
        {
            XElement node = new XElement("report", new XAttribute("name", report.Name ?? string.Empty), new XAttribute("units", report.Units),
                new XAttribute("width", Width(report).ToString(CultureInfo.InvariantCulture)));
            foreach (var attribute in report.Attributes)
            {
                node.Add(new XElement("attribute", new XAttribute("name", attribute.Key), new XAttribute("value", attribute.Value)));
            }
            foreach (Section section in report.Sections)
            {
                node.Add(new XElement("section", new XAttribute("name", section.Name),
                    new XAttribute("height", section.Dimension.Height.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("visible", section.Visible ? "true" : "false"),
                    new XAttribute("suppressPrinting", section.SuppressPrinting ? "true" : "false")));
            }
            new XDocument(node).Save(fileName);
        }

        internal static float Width(Report report)
        {
            return report.Sections.Count == 0 ? 8f : report.Sections.Max(s => s.Dimension.Width);
        }

        private static Report Import(string fileName)
        {
            Report report = new Report { Name = Path.GetFileNameWithoutExtension(fileName) };
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] parts = line.Split(new[] { '=' }, 2);
                if (parts.Length < 2)
                {
                    continue;
                }
                if (parts[0].Trim() == "Report")
                {
                    report.Name = parts[1].Trim();
                }
                else if (parts[0].Trim() == "Section")
                {
                    string[] values = parts[1].Split(',');
                    float height = values.Length > 1 ? float.Parse(values[1], CultureInfo.InvariantCulture) : 1f;
                    report.Sections.Add(new Section { Name = values[0].Trim(), Dimension = new System.Drawing.SizeF(8f, height) });
                }
            }
            return report;
        }
    }
}
