using System;
using System.IO;
using Sage.Query.Engine;
using Xunit;

namespace Report.Tests
{
    public class ReportServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ReportServiceTests-" + Guid.NewGuid().ToString("N"));

        public ReportServiceTests()
        {
            Directory.CreateDirectory(_folder);
            string file = Path.Combine(_folder, "DataSources.xml");
            File.WriteAllText(file, "<dataSources><dataSource name=\"Reports\" type=\"Sage.Query.Engine.Model.DataProvider.FolderDataProvider\" configuration=\"Reports\" /></dataSources>");
            DataSourceRegistry.Current = new DataSourceRegistry(file);
        }

        public void Dispose()
        {
            DataSourceRegistry.Current = null;
            Directory.Delete(_folder, true);
        }

        private static ReportDescriptor Descriptor(string path)
        {
            return new ReportDescriptor { DataSource = new DataSource { Name = "Reports" }, Path = path };
        }

        [Fact]
        public void TransferFileStoresUnderTheSourceFolderAndRefusesPathsOutsideIt()
        {
            new ReportService().TransferFile(Descriptor("sub/a.rpx"), new byte[] { 1, 2, 3 });

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, "Reports", "sub", "a.rpx")));
            Assert.Throws<ArgumentException>(() => new ReportService().TransferFile(Descriptor("../x"), new byte[] { 1 }));
            Assert.False(File.Exists(Path.Combine(_folder, "x")));
        }
    }
}
