// The start: builds LoadingScene and runs frames until it is stopped, reading the console's commands on the way.
// Settings (command line or environment): --server URL (GAME_SERVER_URL), --data DIR (GAME_DATA_DIR).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Settings.Apply(args);
			Scenes.Register();
			Engine.LoadScene("LoadingScene");
			HostConsole console = new HostConsole(Console.Out);
			BlockingCollection<string> lines = new BlockingCollection<string>();
			new Thread(() => {
				string l;
				while ((l = Console.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (true) {
				string line;
				if (lines.TryTake(out line, (int)(HostConsole.Step * 1000))) {
					if (!console.Execute(line)) break;
				} else if (lines.IsCompleted) break;
				else Engine.Step(HostConsole.Step);
			}
			return 0;
		}
	}

	public static class Settings
	{
		/// <summary>The game server's address: --server URL or GAME_SERVER_URL, else the loopback port README names.</summary>
		public static string ServerUrl = "http://127.0.0.1:5080/";

		public static void Apply(string[] args)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--server") server = args[i + 1];
				if (args[i] == "--data") data = args[i + 1];
			}
			if (!string.IsNullOrEmpty(server)) ServerUrl = server;
			// ServerController reads the address from the environment.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);
			Application.persistentDataPath = string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data") : data;
		}
	}
}
