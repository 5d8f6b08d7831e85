// The host program: starts the app on the phone stand-in, shows the screen as text after each change and
// takes a person's input, one command a line (see Host.Help).
using System;
using System.IO;
using Android.Simulation;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var storage = Path.Combine(Path.GetTempPath(), "android-host-storage");
            var locale = "en-US";
            var nfc = NfcHardware.On;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--storage": storage = args[i + 1]; break;
                    case "--locale": locale = args[i + 1]; break;
                    case "--nfc": nfc = (NfcHardware)Enum.Parse(typeof(NfcHardware), args[i + 1], true); break;
                    default:
                        Console.Error.WriteLine("usage: AndroidHost [--storage DIR] [--locale TAG] [--nfc absent|off|on]");
                        return 2;
                }
            }

            using (var host = new Host(storage, locale, nfc))
            {
                var consoleLock = new object();
                host.Output += text =>
                {
                    lock (consoleLock)
                    {
                        Console.WriteLine(text);
                    }
                };
                host.Start();

                string line;
                while (!host.Phone.IsAppClosed && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                    var answer = host.Do(line);
                    if (answer != null)
                    {
                        lock (consoleLock)
                        {
                            Console.WriteLine(answer);
                        }
                    }
                }
            }
            return 0;
        }
    }
}
