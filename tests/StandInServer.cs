using System;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace WirelessClient.Tests
{
    // Runs the wireless server's stand-in (stubs/WirelessServer) on 127.0.0.1.
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process mProcess;

        public StandInServer(int inPort, params string[] inAccessPoints)
        {
            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "WirelessServer.exe");
            // Standard output must be redirected to read that first line, and redirection needs
            // UseShellExecute off.
            mProcess = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + inPort + " " + string.Join(" ", inAccessPoints))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // It prints its first line once it listens.
            StringAssert.StartsWith("Listening", mProcess.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // Waiting for the exit makes sure the port is freed before the next server binds.
            mProcess.Kill();
            mProcess.WaitForExit();
        }
    }
}
