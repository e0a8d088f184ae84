using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// A stubs/ server on a free loopback port: run in its own process as the README starts it, its printed
// lines kept, or (With) started in this process around a run of the game.
public sealed class LocalServer : IDisposable {
    public readonly int Port = FreePort();
    private readonly Process _process;
    private readonly List<string> _printed = new List<string>();

    public LocalServer(string dll, params string[] args) {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
        info.ArgumentList.Add(Port.ToString());
        foreach (string arg in args) {
            info.ArgumentList.Add(arg);
        }
        _process = new Process { StartInfo = info };
        _process.OutputDataReceived += (sender, e) => {
            lock (_printed) {
                _printed.Add(e.Data ?? "");
            }
        };
        _process.Start();
        _process.BeginOutputReadLine();
        if (!Printed("listening on http://127.0.0.1:" + Port)) {
            Dispose();
            throw new TimeoutException(dll + " did not start");
        }
    }

    public bool Printed(string text) {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 30) {
            lock (_printed) {
                if (_printed.Exists(line => line.Contains(text))) {
                    return true;
                }
            }
            Thread.Sleep(20);
        }
        return false;
    }

    public void Dispose() {
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
    }

    public static int FreePort() {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // The game's UNITY_HOSTS entries that send the hosts' requests to the port.
    public static string Hosts(int port, params string[] hosts) {
        return string.Join(",", Array.ConvertAll(hosts, host => host + "=127.0.0.1:" + port));
    }

    // Runs the game with the hosts' requests sent to the server that start starts on a free port, then closes it.
    public static void With(Func<int, HttpListener> start, Action run, params string[] hosts) {
        int port = FreePort();
        HttpListener server = start(port);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", Hosts(port, hosts));
        try {
            run();
        } finally {
            Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
            server.Close();
        }
    }
}
