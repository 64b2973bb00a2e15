// The phone's start: a stand-in for the Android MainActivity. It points the app at the server it is
// given, starts the app headless, prints the page on screen and every dialog, and ends.
using System;
using System.Threading.Tasks;
using CalvaNo.Host;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project stubs/Host -- <server URL>");
    return 2;
}

HeadlessPlatform.Init();
HeadlessPlatform.PointAt(args[0]);
var app = new CalvaNo.App();
HeadlessPlatform.Start(app);
await Task.Delay(TimeSpan.FromSeconds(2));
foreach (var line in Screen.Read(app))
    Console.WriteLine(line);
return 0;
