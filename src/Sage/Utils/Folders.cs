/*
 * Resolves three fixed application folders, one per machine under common program files, one per
 * user under local application data and one shared under common application data, and adds an
 * optional subfolder beneath each. Each overload with a folder argument first calls its
 * parameterless partner, so the base folder exists before the subfolder is combined and created.
 * Only the desktop folder catches creation errors and falls back to an empty string; the other
 * methods let IO exceptions reach the caller.
 */
using System;
using System.IO;


namespace Sage.Utils
{
    //	This class returns the folder paths the application uses, creating them when missing
    //
    internal static class Folders
    {
        /// <summary>
        /// These names are public and not readonly, so reassigning one changes the path that every
        /// later call builds.
        /// </summary>
        public static string SBDFolder = "Sage SBD";
        public static string SageFolder = "Sage";
        public static string CentralFolder = "Central";
       
        public static string GetSageDesktopFolder( string folder )
        {
            string	path;
            // When the desktop folder can't be created, String.Empty is returned here too. If
            // folder is a rooted path, Path.Combine ignores the base and returns folder, so the
            // created directory can lie outside the desktop folder.
            path = GetSageDesktopFolder();
            if ( path.Length == 0 )
                return path;
            path = System.IO.Path.Combine(path,folder );
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );

            return path;
        }

        public static string GetSageDesktopFolder()
        {
            string path;
            path = System.IO.Path.Combine(System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonProgramFiles ), SBDFolder );
            try
            {
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );
            }
            catch ( Exception )
            {
                path = String.Empty;
            }
            return path;
        }

        public static string GetUserDataFolder( string folder )
        {
            string	path;
            // Each call runs the parameterless version again, so the base folder is checked, and
            // created if needed, before the subfolder.
            path = System.IO.Path.Combine(GetUserDataFolder(),folder );
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );

            return path;
        }

        public static string GetUserDataFolder()
        {
            string	path;
            path = System.IO.Path.Combine(System.Environment.GetFolderPath( System.Environment.SpecialFolder.LocalApplicationData ), SageFolder );
            // CreateDirectory also creates any missing parent folders; if it fails, the exception
            // propagates instead of the empty-string fallback used for the desktop folder.
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );

            return path;
        }

        public static string GetSharedDataFolder( string folder )
        {
            string	path;
            path = System.IO.Path.Combine(GetSharedDataFolder(),folder );
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );

            return path;
        }

        public static string GetSharedDataFolder()
        {
            string path;
            path = System.IO.Path.Combine(System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData ), SageFolder );
            if (! Directory.Exists( path ) )
                Directory.CreateDirectory( path );

            return path;
        }

        public static string GetAppDomainFolder()
        {
            string path = string.Empty;
            // When no base directory is available, the result is string.Empty rather than null.
            if ((AppDomain.CurrentDomain != null)&&
                (AppDomain.CurrentDomain.BaseDirectory != null))
                path = AppDomain.CurrentDomain.BaseDirectory;
            return path;
        }
    }
}
