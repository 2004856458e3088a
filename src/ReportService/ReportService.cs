using System;
using Sage.Reporting.Engine.Integration;
using Sage.Query.Engine;
using Sage.Query.Engine.Model.DataProvider;
using Sage.Reporting.Services;
using System.Web.Services;

[WebServiceBinding( ConformsTo=WsiProfiles.BasicProfile1_1 )]
[WebService( Namespace="http://www.reporting.example/" )]
public class ReportService :
    WebService,
    IReportingEngineHost
{
    public ReportService()
    {
    }
    /// <summary>
    /// Transfers a file to the anchor path of a data source
    /// at the reporting service.
    /// </summary>
    /// <remarks>
    /// The relative path should be the path to the file if it were
    /// a child of the anchor path. Directories are automatically
    /// created.
    /// </remarks>
    /// <param name="descriptor">The report descriptor.</param>
    /// <param name="contents">The contents of the file. Compressed data.</param>
    [WebMethod]
    public void TransferFile(ReportDescriptor descriptor, byte[] contents)
    {
        IDataProvider prov = GetDataSource( descriptor.DataSource );
        if ( prov != null )
        {
            string strPath = BuildPath( prov, descriptor.Path );
            string strDir = System.IO.Path.GetDirectoryName( strPath );
            if (!System.IO.Directory.Exists( strDir ))
            {
                System.IO.Directory.CreateDirectory( strDir );
            }

            using ( System.IO.FileStream fs = new System.IO.FileStream( strPath, System.IO.FileMode.Create ) )
            {
                fs.Write( contents, 0, contents.Length );
                fs.Close();
            }
        }
    }
    /// <summary>
    /// Exports a report. Saves the file to a temporary location and gets the
    /// generated contents. The output file is not saved on the reporting service.
    /// </summary>
    /// <param name="descriptor">The report descriptor.</param>
    /// <param name="type">The export type to generate.</param>
    /// <param name="contents">The contents of the file. Compressed data.</param>
    [WebMethod]
    public byte[] ExportTemp( ReportDescriptor descriptor, Sage.Reporting.Engine.Integration.ExportType type, byte[] contents )
    {
        string strFilename = System.IO.Path.GetTempFileName();
        try
        {
            System.IO.File.WriteAllBytes( strFilename, contents );

            return ExportWorker( descriptor, type, strFilename );
        }
        finally
        {
            System.IO.File.Delete( strFilename );
        }
    }
    /// <summary>
    /// Exports a report which was generated to a temporary location. The report
    /// must be on the reporting service first.
    /// </summary>
    /// <param name="descriptor">The report descriptor.</param>
    /// <param name="type">The export type to generate.</param>
    [WebMethod]
    public byte[] Export( ReportDescriptor descriptor, Sage.Reporting.Engine.Integration.ExportType type )
    {
        IDataProvider prov = GetDataSource( descriptor.DataSource );

        if (prov != null)
        {
            string strPath = BuildPath( prov, descriptor.Path );

            return ExportWorker( descriptor, type, strPath );
        }

        throw new ArgumentOutOfRangeException( "Data source '" + descriptor.DataSource.Name + "' does not exist", innerException: null );
    }

    private byte[] ExportWorker( ReportDescriptor descriptor, Sage.Reporting.Engine.Integration.ExportType type, string filename )
    {
        if (!System.IO.File.Exists( filename ))
        {
            throw new System.IO.FileNotFoundException();
        }
        ReportingEngine eng = new ReportingEngine();
        eng.CreateInstance( this );

        IExportService svc = _oSite.GetService( ServiceIdentifiers.Export ) as IExportService;
        // set the attributes
        if (descriptor.Attributes != null)
        {
            foreach (ReportDescriptor.KeyValue attr in descriptor.Attributes)
            {
                svc.SetAttribute( attr.Key, attr.Value );
            }
        }
        // set the criteria
        if (descriptor.Criteria != null)
        {
            foreach (ReportDescriptor.KeyValue crit in descriptor.Criteria)
            {
                svc.Criteria.Add( crit.Key, crit.Value );
            }
        }

        svc.Load( filename );
        string strName = System.IO.Path.GetTempFileName();
        try
        {
            svc.Run( type, strName, ExportFlags.HtmlNoImageRepository );

            return ConvertFile( strName );
        }
        finally
        {
            System.IO.File.Delete( strName );
        }
    }

    private string BuildPath( IDataProvider dataSource, string path )
    {
        System.IServiceProvider prov = dataSource as System.IServiceProvider;
        IReportConfigurationService svc = prov.GetService( typeof( IReportConfigurationService ) ) as IReportConfigurationService;

        string strBase = svc.GetFilePath( PathType.ReportingPath, PathOperation.SaveReport, null );
        string strPath = System.IO.Path.Combine( strBase, path );

        string strFullBase = System.IO.Path.GetFullPath( string.IsNullOrEmpty( strBase ) ? "." : strBase );
        if (!strFullBase.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString() ))
        {
            strFullBase += System.IO.Path.DirectorySeparatorChar;
        }
        string strFullPath = System.IO.Path.GetFullPath( strPath );
        if (!strFullPath.StartsWith( strFullBase, StringComparison.OrdinalIgnoreCase ))
        {
            throw new ArgumentException( "Report path '" + path + "' is outside the report folder", "path" );
        }

        return strPath;
    }
    private IDataProvider GetDataSource( DataSource dataSource )
    {
        return Sage.Query.Engine.DataSourceRegistry.Current[ dataSource.Name ];
    }

    /// <summary>
    /// Reads the contents of a file.
    /// </summary>
    /// <param name="filename">The file to read.</param>
    /// <returns>The file data.</returns>
    private byte[] ConvertFile( string filename )
    {
        byte[] data = null;

        using ( System.IO.FileStream fileRead = new System.IO.FileStream( filename, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
        {
            using ( System.IO.MemoryStream ms = new System.IO.MemoryStream() )
            {
                using ( System.IO.Compression.GZipStream z = new System.IO.Compression.GZipStream( ms, System.IO.Compression.CompressionMode.Compress, true ) )
                {
                    byte[] buffer = new byte[8192];
                    System.IO.Stream outStream = ms;
                    while ( true )
                    {
                        int num = fileRead.Read( buffer, 0, buffer.Length );
                        if ( num == 0 )
                        {
                            break;
                        }
                        outStream.Write( buffer, 0, num );
                    }
                    outStream.Flush();
                    ms.Flush();

                    // reposition the stream
                    ms.Seek( 0, System.IO.SeekOrigin.Begin );

                    data = new byte[ms.Length];
                    ms.Read( data, 0, (int) ms.Length );

                    z.Close();
                }
                ms.Close();
            }
            fileRead.Close();
        }

        return data;
    }

    IReportingEngineSite _oSite;

    #region IReportingEngineHost Members

    object IReportingEngineHost.GetService( Guid identifier )
    {
        return null;
    }

    IReportingEngineSite IReportingEngineHost.Site
    {
        get
        {
            return _oSite;
        }
        set
        {
            _oSite = value;
        }
    }

    #endregion
}
