/*
 * Starts the backend and the app for each end-to-end test, and polls what they show. Start picks a
 * free port, points the app at it, and starts the backend before the phone. The waiting helpers
 * all poll through Until. Parallel test runs are turned off because tests share process-wide
 * environment variables, console output and one phone.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using HeadlessDevice;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BasicApp.Tests
{
    // The app as the device starts it: a new device data folder, the backend stand-in on a free loopback port.
    static class TestPhone
    {
        /// <summary>
        /// Collects the console output of every test in the process, and it is never cleared.
        /// </summary>
        public static readonly StringWriter ServerOutput = new StringWriter();

        public static async Task<WebApplication> Start()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // Port 0 lets the system choose a free port, which is read back and released for the
            // backend to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("BASICAPP_API_URL", url + "/api/");
            // A synchronized writer is used because the server can log from several threads at
            // once.
            Console.SetOut(TextWriter.Synchronized(ServerOutput));
            var backend = Program.Build(new[] { "--urls", url });
            await backend.StartAsync();
            Phone.Start();
            await WaitFor("Menu Principal");
            return backend;
        }

        public static async Task<string> Run(string command, string shows)
        {
            Phone.Run(command);
            return await WaitFor(shows);
        }

        public static Task<string> WaitFor(string text) => Shows(screen => screen.Contains(text), text);

        public static Task<string> Shows(Func<string, bool> condition, string what) =>
            Until(() => Phone.Text() is var screen && condition(screen) ? screen : null, what);

        // The line that the server printed from the text on.
        public static Task<string> Printed(string text) =>
            Until(() => ServerOutput.ToString() is var output && output.Contains(text) ? output.Substring(output.IndexOf(text)).Split(Environment.NewLine)[0] : null, text);

        public static async Task<T> Until<T>(Func<T> get, string what) where T : class
        {
            // Makes up to 150 tries 100 ms apart, about 15 seconds in all; get returns null to
            // keep waiting.
            for (var i = 0; i < 150; i++, await Task.Delay(100))
                if (get() is T value)
                    return value;
            throw new Xunit.Sdk.XunitException($"\"{what}\" did not come on:\n{Phone.Text()}");
        }
    }
}
