/*
 * Starts a separate GameServer.dll process under dotnet on a free loopback port for a test, and
 * kills it on Dispose. The constructor picks the port, starts the server with that port as its
 * only argument, and blocks until the server's first output line contains "listening". A
 * background thread then reads and discards the rest of its output. Url ends in a slash, so
 * callers append endpoint names to it directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
	/// <summary>The game server's stand-in (stubs/GameServer), started on a free loopback port for a test.</summary>
	public sealed class GameServerProcess : IDisposable
	{
		readonly Process process;
		public readonly string Url;

		public GameServerProcess()
		{
			// Port 0 makes the OS pick a free port. The port is read back and the listener is
			// stopped, which frees it for the server to bind.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
			process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { RedirectStandardOutput = true, UseShellExecute = false });
			string line = process.StandardOutput.ReadLine();
			// A null first line means the process closed its output without printing anything.
			if (line == null || !line.Contains("listening")) throw new InvalidOperationException("game server did not start: " + line);
			StreamReader output = process.StandardOutput;
			// Reading keeps the child from stalling on a full redirected output pipe.
			// ObjectDisposedException ends the loop once Dispose has disposed the process and its
			// reader.
			new Thread(() => { try { while (output.ReadLine() != null) { } } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
		}

		bool stopped;

		public void Dispose()
		{
			// The stopped flag makes a second Dispose call do nothing.
			if (stopped) return;
			stopped = true;
			if (!process.HasExited) process.Kill();
			process.WaitForExit();
			process.Dispose();
		}
	}
}
