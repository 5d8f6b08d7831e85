using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Nfc;
using Android.Simulation;
using AndroidHost;
using MiriBex.DigiTorque.Infrastructure.Nfc.Tag;
using Xunit;

// The app and Xamarin.Forms keep one current application and one phone: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiriBex.DigiTorque.Tests
{
    /// <summary>
    /// Tag images: the host's sample tag, the same with another UID (its PWD and PACK derived from the UID
    /// as the app expects), or with a wrong PWD.
    /// </summary>
    internal static class TagImages
    {
        public static byte[] Sample() => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "sample-tag.bin"));

        public static byte[] WithUid(params byte[] uid)
        {
            var image = Sample();
            image[0] = uid[0]; image[1] = uid[1]; image[2] = uid[2]; image[3] = (byte)(0x88 ^ uid[0] ^ uid[1] ^ uid[2]);
            Array.Copy(uid, 3, image, 4, 4);
            image[8] = (byte)(uid[3] ^ uid[4] ^ uid[5] ^ uid[6]);
            var pwd = new[] { (byte)(uid[1] ^ 0x50), (byte)(uid[2] ^ 0x42), (byte)(uid[3] ^ 0x53), (byte)(uid[4] ^ 0x54) };
            Array.Copy(pwd, 0, image, 229 * 4, 4);
            image[230 * 4] = uid[5];
            image[230 * 4 + 1] = uid[6];
            return image;
        }

        public static byte[] WithWrongPwd()
        {
            var image = Sample();
            image[229 * 4] ^= 0xFF;
            return image;
        }

        public static byte[] WithPassword(string password)
        {
            var image = Sample();
            var bytes = System.Text.Encoding.UTF8.GetBytes(password);
            Array.Copy(bytes, 0, image, 180, bytes.Length);
            return image;
        }

        public static DigiTorqueNfcATag Parse(byte[] image)
        {
            var tag = new DigiTorqueNfcATag(new byte[7]);
            tag.AppendRawData(image);
            tag.ParseRawData();
            return tag;
        }

        public static byte[] Page(byte[] image, int page) => image.Skip(page * 4).Take(4).ToArray();
    }

    /// <summary>
    /// The app as the host starts it, on a phone of its own, with waits for what the screen and the phone
    /// show.
    /// </summary>
    internal sealed class AppSession : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private readonly List<string> _output = new List<string>();
        private readonly string _storage = Path.Combine(Path.GetTempPath(), "digitorque-tests", Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, SimulatedTag> _tags = new Dictionary<string, SimulatedTag>();

        public AppSession(NfcHardware nfc = NfcHardware.On, string locale = "en-US")
        {
            Host = new Host(_storage, locale, nfc);
            Host.Output += text =>
            {
                lock (_output)
                {
                    _output.Add(text);
                }
            };
            Host.Start();
            WaitFor("Connect");
        }

        /// <summary>
        /// Reads the sample tag, which stays in the field, and waits for HomePage.
        /// </summary>
        public void ReadTool(byte[] image = null)
        {
            Do("tap Connect");
            WaitFor("Hold the phone");
            Present("tool", image ?? TagImages.Sample());
            WaitFor("Anna Muster");
        }

        public Host Host { get; }

        public Phone Phone => Host.Phone;

        public string Screen => Host.Screen;

        public void Do(string command) => Assert.Null(Host.Do(command));

        /// <summary>
        /// Holds the tag to the phone; the same name is the same tag for the rest of the session.
        /// </summary>
        public void Present(string name, byte[] image, int? commandsUntilRemoved = null)
        {
            if (!_tags.TryGetValue(name, out var chip))
            {
                chip = _tags[name] = new SimulatedTag(image);
            }
            chip.CommandsUntilRemoved = commandsUntilRemoved;
            Phone.MainLoop.Invoke(() =>
            {
                Phone.PresentTag(new Tag(chip));
                return 0;
            });
        }

        public byte[] Memory(string name) => _tags[name].Memory;

        public string WaitFor(string text) => WaitUntil(() => Screen, screen => screen.Contains(text), $"the screen to show \"{text}\"");

        public void WaitForReport(string report) => WaitUntil(Reports, reports => reports.Contains(report), $"the phone to report \"{report}\"");

        public List<string> Reports()
        {
            lock (_output)
            {
                return _output.Where(o => o.StartsWith("(")).Select(o => o.Trim('(', ')')).ToList();
            }
        }

        public void Dispose()
        {
            Host.Dispose();
            Assert.DoesNotContain(Reports(), r => r.StartsWith("the app crashed"));
        }

        private static T WaitUntil<T>(Func<T> read, Func<T, bool> condition, string what)
        {
            var deadline = DateTime.UtcNow + Timeout;
            T value;
            while (!condition(value = read()))
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"Waited for {what}; it shows:\n{value}");
                }
                Thread.Sleep(50);
            }
            return value;
        }
    }
}
