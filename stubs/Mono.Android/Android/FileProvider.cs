// Stand-in for Android.Support.V4's FileProvider: a content URI for a file under one of the roots that the
// app's manifest declares for the provider's authority (its meta-data names an xml resource of paths).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Simulation;

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var phone = Phone.Current;
            var android = Phone.AndroidNamespace;
            var provider = phone.Manifest.Descendants("provider").FirstOrDefault(p => (string)p.Attribute(android + "authorities") == authority)
                ?? throw new Java.Lang.IllegalArgumentException($"No provider has the authority {authority}.");
            var pathsResource = (string)provider.Elements("meta-data").First(m => (string)m.Attribute(android + "name") == "android.support.FILE_PROVIDER_PATHS").Attribute(android + "resource");
            var paths = XDocument.Load(phone.AppFile("Resources", "xml", pathsResource.Substring("@xml/".Length) + ".xml"));

            // Only external-cache-path roots are searched here, while the support library also
            // maps roots such as files-path, cache-path and external-path.
            foreach (var root in paths.Root.Elements("external-cache-path"))
            {
                var folder = Path.Combine(context.ExternalCacheDir.AbsolutePath, (string)root.Attribute("path") ?? "").TrimEnd('/') + "/";
                if (file.AbsolutePath.StartsWith(folder, StringComparison.Ordinal))
                {
                    // The name and path go into the URI unencoded here, while the support library
                    // percent-encodes them.
                    return Android.Net.Uri.Parse($"content://{authority}/{(string)root.Attribute("name")}/{file.AbsolutePath.Substring(folder.Length)}");
                }
            }
            throw new Java.Lang.IllegalArgumentException($"Failed to find a configured root that contains {file.AbsolutePath}.");
        }
    }
}
