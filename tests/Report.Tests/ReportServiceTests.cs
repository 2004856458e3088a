/*
 * Tests the report service against a temporary data-source registry. Each test instance makes a
 * unique temp folder, writes a registry file declaring one folder-backed source named "Reports",
 * and installs it as the static DataSourceRegistry.Current; Dispose clears that registry and
 * deletes the folder. Most tests call ReportService directly and check the stored files, the
 * rendered output and the refusals. The last test posts hand-built SOAP envelopes to a running
 * hosted service and reads back its replies and faults.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Sage.Reporting.Engine.Integration;
using Sage.Query.Engine;
using Xunit;

namespace Report.Tests
{
    public class ReportServiceTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ReportServiceTests-" + Guid.NewGuid().ToString("N"));

        public ReportServiceTests()
        {
            Directory.CreateDirectory(_folder);
            string file = Path.Combine(_folder, "DataSources.xml");
            // The configuration "Reports" is relative, and the first test expects stored files
            // under _folder/Reports, so it resolves against this folder.
            File.WriteAllText(file, "<dataSources><dataSource name=\"Reports\" type=\"Sage.Query.Engine.Model.DataProvider.FolderDataProvider\" configuration=\"Reports\" /></dataSources>");
            DataSourceRegistry.Current = new DataSourceRegistry(file);
        }

        public void Dispose()
        {
            // Current is process-wide, so it is cleared before the recursive delete removes any
            // reports the tests stored.
            DataSourceRegistry.Current = null;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The ampersand in the attribute lets the export test check HTML escaping, and the
        /// criterion holds an int, not a string.
        /// </summary>
        private static ReportDescriptor Descriptor(string path, string source = "Reports")
        {
            return new ReportDescriptor
            {
                DataSource = new DataSource { Name = source },
                Path = path,
                Attributes = new[] { new ReportDescriptor.KeyValue { Key = "Company", Value = "Acme & Co" } },
                Criteria = new[] { new ReportDescriptor.KeyValue { Key = "Year", Value = 2026 } }
            };
        }

        /// <summary>
        /// Notes is marked suppressPrinting, and the export test expects its name to be absent
        /// while Detail appears.
        /// </summary>
        private static readonly byte[] Report = Encoding.UTF8.GetBytes("<report name=\"Sales\"><section name=\"Detail\" height=\"2\" /><section name=\"Notes\" height=\"1\" suppressPrinting=\"true\" /></report>");

        [Fact]
        public void TransferFileStoresUnderTheSourceFolderAndRefusesPathsOutsideIt()
        {
            new ReportService().TransferFile(Descriptor("sub/a.rpx"), new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, "Reports", "sub", "a.rpx")));
            // "../x" would resolve to _folder/x; it must throw, and the next line checks that no
            // file was written anyway.
            Assert.Throws<ArgumentException>(() => new ReportService().TransferFile(Descriptor("../x"), new byte[] { 1 }));
            Assert.False(File.Exists(Path.Combine(_folder, "x")));
        }
    
        [Fact]
        public void ExportRendersTheStoredReportWithAttributesAndCriteria()
        {
            new ReportService().TransferFile(Descriptor("sub/sales.rpx"), Report);

            // A fresh service instance reads what the previous one stored, so the report lives on
            // disk rather than in the object.
            string html = Encoding.UTF8.GetString(new ReportService().Export(Descriptor("sub/sales.rpx"), ExportType.Html));

            Assert.Contains("<h1>Sales</h1>", html);
            Assert.Contains("<th>Company</th><td>Acme &amp; Co</td>", html);
            Assert.Contains("<th>Year</th><td>2026</td>", html);
            Assert.Contains(">Detail</div>", html);
            Assert.DoesNotContain("Notes", html);
        }

        [Fact]
        public void ExportRefusesAnUnknownSourceAndAMissingReport()
        {
            // An unregistered source name and a registered source with a missing file fail with
            // different exception types.
            ArgumentOutOfRangeException unknown = Assert.Throws<ArgumentOutOfRangeException>(() => new ReportService().Export(Descriptor("a.rpx", "Nope"), ExportType.Html));
            Assert.Contains("Data source 'Nope' does not exist", unknown.Message);
            Assert.Throws<FileNotFoundException>(() => new ReportService().Export(Descriptor("none.rpx"), ExportType.Html));
        }

        [Fact]
        public void ExportTempExportsUploadedBytesAndLeavesNoFileBehind()
        {
            // GetFiles is not recursive, so only top-level temp files are compared, and this
            // class's own folder does not count.
            string[] before = Directory.GetFiles(Path.GetTempPath());

            // The path is null because the report bytes are passed in directly.
            string text = Encoding.UTF8.GetString(new ReportService().ExportTemp(Descriptor(null), ExportType.Text, Report));

            Assert.StartsWith("Sales", text);
            Assert.Contains("criterion: Year=2026", text);
            Assert.Empty(Directory.GetFiles(Path.GetTempPath()).Except(before));
        }

        [Fact]
        public void TheHostedServiceAnswersSoapAndFaults()
        {
            string folder = "soap-" + Guid.NewGuid().ToString("N");
            // The hosted service stores reports in its own Reports folder, which this path reaches
            // by climbing five levels from the test output folder.
            string stored = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/ReportService/Reports", folder);
            try
            {
                // Value is object-typed because it holds an int elsewhere, so its XML names its
                // type with xsi:type; Soap declares the xsi and xsd prefixes.
                string descriptor = "<descriptor><DataSource><Name>Reports</Name></DataSource><Path>" + folder + "/a.rpx</Path>" +
                    "<Attributes><KeyValue><Key>Company</Key><Value xsi:type=\"xsd:string\">Acme</Value></KeyValue></Attributes></descriptor>";
                Soap("TransferFile", descriptor + "<contents>" + Convert.ToBase64String(Report) + "</contents>");
                Assert.True(File.Exists(Path.Combine(stored, "a.rpx")));

                string export = Soap("Export", descriptor + "<type>Html</type>");
                // Splitting on both tags puts the base64 text between them at index 1.
                string html = Encoding.UTF8.GetString(Convert.FromBase64String(export.Split(new[] { "<ExportResult>", "</ExportResult>" }, StringSplitOptions.None)[1]));
                Assert.Contains("<th>Company</th><td>Acme</td>", html);

                // WebClient throws WebException on an error status such as a SOAP fault, but the
                // fault body can still be read from Response.
                WebException fault = Assert.Throws<WebException>(() => Soap("TransferFile", descriptor.Replace(folder + "/a.rpx", "../x") + "<contents>AA==</contents>"));
                Assert.Contains("outside the report folder", new StreamReader(fault.Response.GetResponseStream()).ReadToEnd());
            }
            finally
            {
                // Runs even when an assertion fails, so the service's folder does not fill with
                // test reports.
                if (Directory.Exists(stored))
                {
                    Directory.Delete(stored, true);
                }
            }
        }

        /// <summary>
        /// Wraps the body in a SOAP 1.1 envelope under the service namespace and posts it to
        /// REPORTSERVICE_URL or a local default. It returns the raw response XML.
        /// </summary>
        private static string Soap(string method, string body)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                // SOAP 1.1 requires the action in quotes, and it must equal the namespace plus the
                // method name.
                client.Headers["SOAPAction"] = "\"http://www.reporting.example/" + method + "\"";
                return client.UploadString(Environment.GetEnvironmentVariable("REPORTSERVICE_URL") ?? "http://127.0.0.1:18080/ReportService.asmx",
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
                    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body><" + method +
                    " xmlns=\"http://www.reporting.example/\">" + body + "</" + method + "></soap:Body></soap:Envelope>");
            }
        }
    }
}
