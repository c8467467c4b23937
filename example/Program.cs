using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Pdsmq;

namespace Example
{
    /// <summary>
    /// The library's example: a host app's session against the stand-in server (see the README).
    /// Api logs and swallows every error, so this program prints only its own progress; the server
    /// prints what arrives.
    /// </summary>
    internal static class Program
    {
        private static async Task Main()
        {
            Api.SetGlobalContext("US.en");
            await Api.SetUserOptInAsync(true);
            Console.WriteLine("Opted in: {0}", await Api.GetUserOptInAsync());

            await Api.StartupAsync("Example App", Api.WhyType.StartApp, Api.HowType.DesktopShortcut);

            await Api.ScreenDisplayedAsync("setup", null, "home", null);
            await Api.ButtonClickedAsync("setup", null, "home", null, "btn-ok",
                new Dictionary<string, string> { { "step", "1" } });

            var download = await Api.FileDownloadInitiatedAsync();
            await Api.FileDownloadCompletedAsync(download, "success", "driver.zip", "https://downloads.example/driver.zip", 1024);

            await Api.TrackLedmDetailsAsync(new Dictionary<string, string> { { "pages_printed", "42" } });

            await Api.ShutdownAsync();
            Console.WriteLine("Done.");
        }
    }
}
