using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android.Simulation;
using MiriBex.DigiTorque.Android.Infrastructure;
using Xunit;

namespace MiriBex.DigiTorque.Tests
{
    public class DocViewTests
    {
        [Fact]
        public void AFileComesOutOfTheExpansionZipAsAFileUrlAndOpensWithItsMimeType()
        {
            // A fresh GUID-named folder under the temp path keeps runs apart; the using block
            // disposes the phone.
            using (var phone = new Phone(Path.Combine(Path.GetTempPath(), "digitorque-tests", Guid.NewGuid().ToString("N"))))
            {
                phone.Install(typeof(DocView).Assembly);
                Directory.CreateDirectory(phone.ObbFolder);
                using (var zip = ZipFile.Open(Path.Combine(phone.ObbFolder, "main.6.com.miribex.digitorque.obb"), ZipArchiveMode.Create))
                {
                    foreach (var name in new[] { "manual.pdf", "movie.mp4" })
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        {
                            writer.Write("content of " + name);
                        }
                    }
                }
                var reports = new List<string>();
                // Every report the phone raises lands here; Assert.Single at the end also proves
                // that the URL lookups reported nothing.
                phone.Reported += reports.Add;
                var docView = new DocView(new global::Android.App.Application());

                var file = Path.Combine(phone.ExternalCacheFolder, "docview", "manual.pdf");
                Assert.Equal("file:///" + file, docView.GetMediaUrl("manual.pdf"));
                Assert.Equal("content of manual.pdf", File.ReadAllText(file));
                // An entry the zip lacks gives no file, also when asked again.
                Assert.Equal("", docView.GetMediaUrl("missing.pdf"));
                Assert.Equal("", docView.GetMediaUrl("missing.pdf"));

                docView.OpenMediaFile("movie.mp4");
                Assert.Equal("activity: android.intent.action.VIEW content://com.miribex.digitorque.provider/docview/movie.mp4 video/*", Assert.Single(reports));
            }
        }
    }
}
