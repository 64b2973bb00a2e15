// The knobs and the record of the package stand-ins in this folder: where the phone keeps its data,
// and what the app handed to the device (browser, e-mail composer, dialer, share sheet).
using System;
using System.Collections.Generic;
using System.IO;

namespace CalvaNo.Stubs
{
    public static class StandIn
    {
        static string _dataFolder;

        /// <summary>The phone's data folder: CALVANO_DATA, else ~/.calvano.</summary>
        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                    DataFolder = Environment.GetEnvironmentVariable("CALVANO_DATA")
                        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".calvano");
                return _dataFolder;
            }
            set { _dataFolder = value; Directory.CreateDirectory(value); }
        }

        /// <summary>What the app asked the device to do, in order ("browser: url", "email: to", ...).</summary>
        public static List<string> DeviceCalls { get; } = new List<string>();

        public static void Record(string call)
        {
            lock (DeviceCalls) DeviceCalls.Add(call);
            Console.WriteLine("[device] " + call);
        }
    }
}
