/*
 * Installer custom action that, after installation, copies the language files from the install
 * folder into a shared per-machine data folder, applying a 14-digit timestamp prefix (plus an
 * underscore) to any existing copies as backups and granting Everyone modify rights on the new
 * ones. It tracks both the new files and the backups so that any failure can be undone: the new
 * files are deleted and the backups are moved back before an InstallException is raised. After a
 * successful run that made backups, older timestamped backups are pruned. On uninstall it deletes
 * one fixed file under the same data folder.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace CustomInstaller
{
    [RunInstaller( true )]
    public class CustomInstaller : Installer
    {
        private System.ComponentModel.IContainer components;

        public CustomInstaller()
        {
            this.InitializeComponent();
        }

        protected override void OnAfterInstall( IDictionary savedState )
        {
            base.OnAfterInstall(savedState);
            // Maps each replaced target path to its backup path; rollback moves every backup back
            // over its key.
            var bkFileList = new Dictionary<string, string>();
            // Holds every target written so far, so rollback deletes only files this run produced.
            var newFileList = new List<string>(5);
            try
            {
                var path1 = Path.Combine(
                      Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ),
                      "MELDARIA"
                    , "VX-3000"
                    , "language"
                );
                // CreateDirectory creates any missing folders and returns the existing folder
                // otherwise, so this only fails if the folder still cannot be seen.
                if( !Directory.CreateDirectory( path1 ).Exists ) { throw new ApplicationException( "[" + path1 + "] folder not exists." ); }

                var lngFileNameList = new String[]{
                    "VX-3000OperationSoftware_de.lng"
                    , "VX-3000OperationSoftware_eu.lng"
                    , "VX-3000OperationSoftware_fr.lng"
                    , "VX-3000OperationSoftware_ja.lng"
                    , "VX-3000OperationSoftware_other.lng"
                };

                // The dir parameter is the install directory passed to the custom action; the
                // shipped language files are read from there.
                var path2 = Path.Combine( Context.Parameters["dir"], "VX-3000 Setting Software", "language" );
                // Fourteen digits and an underscore, which is the prefix that cleanupOldLng
                // matches and groups by.
                var fileNameHeader = DateTime.Now.ToString( "yyyyMMddHHmmss_" );
                var fsar = new FileSystemAccessRule( new SecurityIdentifier( WellKnownSidType.WorldSid, null ), FileSystemRights.Modify, AccessControlType.Allow );

                // language toFile, newFile copy
                foreach( var lngFileName in lngFileNameList )
                {
                    var toFile = Path.Combine( path1, lngFileName );
                    if( File.Exists( toFile ) )
                    {
                        var newFile = Path.Combine( path1, fileNameHeader + lngFileName );
                        // When a backup with this timestamp already exists, it is overwritten by
                        // copying, leaving the target to be replaced below; otherwise the target
                        // is moved aside.
                        if( File.Exists( newFile ) ) { CopyFile( toFile, newFile ); }
                        else                         { File.Move( toFile, newFile ); }

                        bkFileList[toFile] = newFile;
                    }

                    File.Copy( Path.Combine( path2, lngFileName ), toFile, true );
                    newFileList.Add( toFile );

                    try
                    {
                        var fileSecuriry = File.GetAccessControl( toFile );
                        fileSecuriry.AddAccessRule( fsar );
                        File.SetAccessControl( toFile, fileSecuriry );
                    }
                    catch { }
                }

                if( 0 < bkFileList.Count ) { cleanupOldLng( path1 ); }
            }
            catch( Exception ex )
            {
                foreach( var newFile in newFileList )
                {
                    // New files are removed before backups are restored, because File.Move fails
                    // when its destination exists.
                    try { DeleteFile( newFile ); } catch { }
                }
                foreach( var bkFile in bkFileList )
                {
                    try { File.Move( bkFile.Value, bkFile.Key ); } catch { }
                }
                // Rethrowing as InstallException makes the installer treat the step as failed.
                throw new InstallException( ex.Message );
            }
        }

        static void cleanupOldLng( string langDir )
        {
            try
            {
                var reg = new Regex( @"^\d{14}_" );
                var cnt = 0;
                var lastKey = String.Empty;
                // Names sort descending, so the newest timestamp prefixes come first.
                var removeFileList = Directory.EnumerateFiles( langDir, "*.lng", SearchOption.TopDirectoryOnly ).Select( Path.GetFileName ).Where( x => reg.IsMatch( x ) ).OrderByDescending( x => x ).ToArray();
                foreach( var removeFile in removeFileList )
                {
                    // Keeps the ten newest distinct timestamps. Every file sharing a kept prefix
                    // is skipped; the eleventh distinct prefix takes cnt to 11 and is deleted, and
                    // so is everything after it.
                    if( cnt <= 10 )
                    {
                        var currKey = removeFile.Substring( 0, 14 );
                        if( lastKey == currKey ) { continue; }

                        lastKey = currKey;
                        if( ( ++cnt ) <= 10 ) { continue; }
                    }

                    try { DeleteFile( Path.Combine( langDir, removeFile ) ); } catch { }
                }
            }
            catch{}
        }

        static void CopyFile( string src, string dst )
        {
            var fileInfo = new FileInfo( dst );
            // File.Copy cannot overwrite a read-only file, so that attribute is cleared first.
            if( fileInfo.Exists ) { if( fileInfo.IsReadOnly ) { fileInfo.Attributes = FileAttributes.Normal; } }
            File.Copy( src, dst, true );
        }

        static void DeleteFile( string src )
        {
            var fileInfo = new FileInfo( src );
            if( fileInfo.Exists )
            {
                if( fileInfo.IsReadOnly ) { fileInfo.Attributes = FileAttributes.Normal; }
                fileInfo.Delete();
            }
        }

        protected override void OnAfterUninstall( IDictionary savedState )
        {
            // Only removes a file at this path; if nothing is there, DeleteFile does nothing.
            DeleteFile( Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), "MELDARIA", "VX-3000", "users" ) );
            base.OnAfterUninstall(savedState);
        }

        /// <summary>
        /// Releases the resources used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) ) { components.Dispose(); }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
