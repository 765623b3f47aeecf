using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Mecca;
using Microsoft.Phone.Shell;
using Xunit;

// The dispatcher queue and the time zone are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mecca.Tests
{
    /// <summary>Starts the app the way the phone does, in the host or in this process.</summary>
    internal static class Phone
    {
        private static App _app;

        [ModuleInitializer]
        internal static void UseUtc()
        {
            // Timers and the GPS answer on the thread pool, which the test runner must not starve.
            ThreadPool.SetMinThreads(16, 16);
            UseTimeZone("UTC");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewStore());
        }

        internal static void UseTimeZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }

        internal static string NewStore()
        {
            return Directory.CreateTempSubdirectory("mecca").FullName;
        }

        /// <summary>The app in this process, launched once.</summary>
        internal static App App
        {
            get
            {
                if (_app == null)
                {
                    _app = new App();
                    PhoneApplicationService.Current.RaiseLaunching();
                }

                return _app;
            }
        }

        /// <summary>Runs the UI thread's queued work for the given time, or until the condition holds.</summary>
        internal static void Pump(double seconds, Func<bool> until = null)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            Action work;
            while (DateTime.UtcNow < end && (until == null || !until()))
            {
                if (Deployment.Current.Dispatcher.TryTake(out work, 20)) work();
            }
        }

        /// <summary>The host fed these commands, with its settings in the store; what it printed.</summary>
        internal static string Run(string store, params string[] commands)
        {
            return RunIn("UTC", store, commands);
        }

        internal static string RunIn(string zone, string store, params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            info.Environment["XDG_DATA_HOME"] = store;
            info.Environment["TZ"] = zone;
            using (var host = Process.Start(info))
            {
                host.StandardInput.Write(string.Join("\n", commands) + "\n");
                host.StandardInput.Close();
                var output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return output;
            }
        }
    }
}
