using Android.Content;
using Android.Net;
using MiriBex.DigiTorque.Infrastructure;
using System;
using System.IO;
using Google.Android.Vending.Expansion.ZipFile;

namespace MiriBex.DigiTorque.Android.Infrastructure
{
    sealed class DocView : IDocView
    {
        /// <summary>
        /// Put in front of the absolute extracted path to build the URL that GetMediaUrl returns.
        /// </summary>
        private const string _uriFileHeader = "file:///";
        /// <summary>
        /// The main and patch versions both pick the expansion zip and make up the version text, so
        /// changing either one empties the folder the next time a DocView is built.
        /// </summary>
        private const int _apkExpMainVersion = 6;
        private const int _apkExpPatchVersion = 1;
        private const string _docviewDir = "/docview";
        /// <summary>
        /// The version file sits inside the folder it guards, so DeleteAllFilesInDir removes it
        /// too. The sync rewrites it right after the delete.
        /// </summary>
        private const string _apkExpVersionFile = "apkexp.ver";

        readonly Context _context;
        readonly string _externalDir;

        /// <summary>
        /// A file already in the folder is reused without opening the zip. When copying fails, the
        /// result is an empty string.
        /// </summary>
        public string GetMediaUrl(string file)
        {
            var filePath = "";
            // The same name serves as the entry path inside the zip and as the relative path under
            // the cache folder.
            string targetFile = Path.Combine(_externalDir, file);
            if (CopyFileFromZip(file, targetFile))
            {
                filePath = Path.Combine(_uriFileHeader + targetFile);
            }
            return filePath;
        }

        /// <summary>
        /// If copying fails, nothing is opened. An exception from building the URI or starting the
        /// viewer ends the call quietly.
        /// </summary>
        public void OpenMediaFile(string file)
        {
            string targetFile = Path.Combine(_externalDir, file);
            if (CopyFileFromZip(file, targetFile))
            {
                try
                {
                    // GetUriForFile needs a provider registered under this authority whose
                    // configured paths cover the cache folder. Otherwise it throws, and the catch
                    // below ends the call.
                    var authority = _context.PackageName + ".provider";
                    global::Android.Net.Uri uri = global::Android.Support.V4.Content.FileProvider.GetUriForFile(_context, authority, new Java.IO.File(targetFile));

                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(uri, ConvertExtensionToApplication(file));
                    // GrantReadUriPermission lets the viewer read the content URI. NewTask is
                    // needed because the stored Context may not be an Activity. NoHistory keeps
                    // the viewer out of the back stack.
                    intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask | ActivityFlags.NoHistory | ActivityFlags.ClearWhenTaskReset);
                    _context.StartActivity(intent);

                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// The sync runs once per instance, before any file can be served.
        /// </summary>
        public DocView(Context context)
        {
            _context = context;
            _externalDir = _context.ExternalCacheDir.AbsolutePath + _docviewDir;
            SynchronizeDocViewWithApkExpansionVersion();
        }

        /// <summary>
        /// There are three cases. A missing folder is created and stamped with the version. A
        /// missing or different version text clears the folder and rewrites it. A matching text
        /// leaves the folder alone. For example, with main 6 and patch 1 the text is
        /// "main:6,patch:1", so a folder stamped "main:5,patch:1" is emptied.
        /// </summary>
        private void SynchronizeDocViewWithApkExpansionVersion()
        {
            string verPath = Path.Combine(_externalDir, _apkExpVersionFile);
            var newVerText = $"main:{_apkExpMainVersion},patch:{_apkExpPatchVersion}";
            try
            {
                if (!Directory.Exists(_externalDir))
                {
                    Directory.CreateDirectory(_externalDir);
                    File.WriteAllText(verPath, newVerText);
                }
                else if (!File.Exists(verPath) || !File.ReadAllText(verPath).Equals(newVerText))
                {
                    // delete all files in the folder
                    DeleteAllFilesInDir(_externalDir);
                    // write new version file when synchronized
                    File.WriteAllText(verPath, newVerText);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only files directly in dir are removed, not subfolders. An exception stops the loop, and
        /// the remaining files stay.
        /// </summary>
        private void DeleteAllFilesInDir(string dir)
        {
            try
            {
                if (Directory.Exists(dir))
                {
                    foreach (var f in Directory.GetFiles(dir))
                        File.Delete(f);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // https://developer.android.com/google/play/expansion-files
        // zipSource is the file path inside the APK expansion zip
        // destinationFile is the full path of the target file
        private bool CopyFileFromZip(string zipSource, string destinationFile)
        {
            // Stays true when the destination already exists, so an existing file counts as
            // success without being read.
            bool ret = true;

            try
            {
                // copy file if file does not exist
                if (!File.Exists(destinationFile))
                {
                    // The zip is looked up with the same main and patch numbers the sync writes,
                    // so the folder contents match the zip they came from.
                    ZipResourceFile expansionFile = APKExpansionSupport.GetAPKExpansionZipFile(_context, _apkExpMainVersion, _apkExpPatchVersion);
                    using (Stream inputStream = expansionFile.GetInputStream(zipSource))
                    {
                        using (FileStream outputStream = File.OpenWrite(destinationFile))
                        {
                            // Copies in 1024-byte chunks until Read returns 0.
                            byte[] buffer = new byte[1024];
                            int length;
                            while ((length = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                outputStream.Write(buffer, 0, length);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // A file left partly written would pass for the document on every later call.
                if (File.Exists(destinationFile))
                    File.Delete(destinationFile);
                ret = false;
            }

            return ret;
        }

        static string ConvertExtensionToApplication(string file)
        {
            string type;
            string ext = Path.GetExtension(file);

            switch (ext.ToLower())
            {
                case ".pdf":
                    type = "application/pdf";
                    break;
                case ".mp4":
                    type = "video/*";
                    break;
                case ".doc":
                case ".docx":
                    type = "application/msword";
                    break;
                case ".xls":
                case ".xlsx":
                    type = "application/vnd.ms-excel";
                    break;
                case ".jpg":
                case ".jpeg":
                    type = "image/jpeg";
                    break;
                case ".png":
                    type = "image/png";
                    break;
                default:
                    type = "*/*";
                    break;
            }

            return type;
        }
    }
}
