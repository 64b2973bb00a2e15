using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using CalvaNo.Host;
using CalvaNo.Stubs;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CalvaNo.Tests
{
    /// <summary>Starts the app on the headless phone as the host's start does, in a fresh data folder.</summary>
    static class TestPhone
    {
        public static App Start(string serverUrl = "http://127.0.0.1:9", string dataFolder = null)
        {
            // A new process would start with no open database: drop the previous test's connections.
            foreach (var field in new[] { "localAsyncDB", "localDB" })
                typeof(App).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            StandIn.DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("calvano").FullName;
            HeadlessPlatform.Init();
            HeadlessPlatform.PointAt(serverUrl);
            var app = new App();
            HeadlessPlatform.Start(app);
            return app;
        }

        /// <summary>Waits until the app has done what the test waits for.</summary>
        public static async Task Until(Func<bool> done, double seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("the app did not get there");
                await Task.Delay(50);
            }
        }
    }
}
