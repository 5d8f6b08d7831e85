// Stand-in for the Play expansion file library: the app's main and patch expansion zips, read from the
// phone's obb folder (main.<version>.<package>.obb, patch.<version>.<package>.obb; a patch entry wins).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android.Simulation;

namespace Google.Android.Vending.Expansion.ZipFile
{
    public static class APKExpansionSupport
    {
        public static ZipResourceFile GetAPKExpansionZipFile(global::Android.Content.Context context, int mainVersion, int patchVersion)
        {
            var zip = new ZipResourceFile();
            zip.Add(Path.Combine(Phone.Current.ObbFolder, $"main.{mainVersion}.{context.PackageName}.obb"));
            zip.Add(Path.Combine(Phone.Current.ObbFolder, $"patch.{patchVersion}.{context.PackageName}.obb"));
            return zip;
        }
    }

    public sealed class ZipResourceFile
    {
        private readonly Dictionary<string, string> _zipOfEntry = new Dictionary<string, string>();

        internal void Add(string zipPath)
        {
            if (File.Exists(zipPath))
            {
                using (var zip = System.IO.Compression.ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in zip.Entries)
                    {
                        _zipOfEntry[entry.FullName] = zipPath;
                    }
                }
            }
        }

        /// <summary>
        /// Null when no expansion zip holds the entry.
        /// </summary>
        public Stream GetInputStream(string assetPath)
        {
            if (!_zipOfEntry.TryGetValue(assetPath, out var zipPath))
            {
                return null;
            }

            using (var zip = System.IO.Compression.ZipFile.OpenRead(zipPath))
            {
                // The entry is copied whole into memory and the zip is closed before returning, so
                // the stream is seekable; the Play library instead streams the entry straight from
                // the zip.
                var content = new MemoryStream();
                using (var entry = zip.GetEntry(assetPath).Open())
                {
                    entry.CopyTo(content);
                }
                content.Position = 0;
                return content;
            }
        }
    }
}
