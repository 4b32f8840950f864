using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game as the host starts it (its scene and prefab table, its settings), against the server stand-in on a
	/// free loopback port and a save folder of its own.
	/// </summary>
	public sealed class TestGame : IDisposable
	{
		public readonly GameServerProcess Server;
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		readonly bool ownsServer;

		public TestGame(GameServerProcess server = null)
		{
			ownsServer = server == null;
			Server = server ?? new GameServerProcess();
		}

		/// <summary>A start of the game: what `dotnet run --project host` does before its first frame.</summary>
		public void Start()
		{
			Engine.Reset();
			PhotonNetwork.Disconnect();
			PlayerPrefs.Reload();
			Settings.Apply(new[] { "--server", Server.Url, "--data", DataDir });
			Scenes.Register();
			Engine.LoadScene("LoadingScene");
		}

		/// <summary>Runs that many seconds of frames, each once the server has answered what the last one asked.</summary>
		public void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += HostConsole.Step) Step();
		}

		static void Step()
		{
			Engine.AwaitRequests();
			Engine.Step(HostConsole.Step);
		}

		/// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
		public bool RunUntil(Func<bool> condition, float seconds = 20f)
		{
			for (float t = 0; t < seconds; t += HostConsole.Step) {
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		GameObject lastPressed;

		/// <summary>
		/// Presses the button on the active object of that name, waiting for it to show first (and, when the last
		/// press had the same name, for a new one, since a closing panel stays a while).
		/// </summary>
		public void Press(string name)
		{
			GameObject previous = lastPressed != null && lastPressed.name == name ? lastPressed : null;
			Assert.True(RunUntil(() => GameObject.Find(name) != null && GameObject.Find(name) != previous, 10f), "no button " + name);
			Run(0.1f);
			lastPressed = GameObject.Find(name);
			Assert.True(HostConsole.Press(name), "could not press " + name);
			Run(0.5f);
		}

		/// <summary>Taps a town building, then one of the buttons that grow out of it (infoButton, upgradeButton, enterButton).</summary>
		public void PressBuildingButton(string building, string button)
		{
			Press("Town/" + building + "/button");
			Press("Town/" + building + "/buttons/" + button);
		}

		/// <summary>From the map: the first level's button, then Play on its summary; true once the race is in that state.</summary>
		public bool PlayFirstLevel(RaceState until = RaceState.CountingDown)
		{
			Press("LevelButton0");
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelSummary>() != null), "no level summary");
			UnityEngine.Object.FindObjectOfType<LevelSummary>().yesButton.Press();
			return RunUntil(() => RaceController.instance.currentRaceState == until, 15f);
		}

		/// <summary>What a new player does: the intro, a starting character, then the synced game.</summary>
		public void StartAsNewPlayer()
		{
			Start();
			Press("continueButton");
			Press("continueButton");
			Press("characterButton1");
			Press("confirmationYesButton");
			Assert.True(RunUntil(() => PlayerModel.instance != null && PlayerModel.instance.playerSynced && ThiefModel.allThieves != null), "the new player was not synced");
			Run(1f);
		}

		/// <summary>
		/// Turns off the drivers of the race's bots (but the one named), so that they only run: for the tests where the bots
		/// stand as targets and their weapons and mounts would befall the racers the test watches.
		/// </summary>
		public static void StillBots(CharacterDirector iDriven = null)
		{
			foreach (CharacterAI ai in UnityEngine.Object.FindObjectsOfType<CharacterAI>())
				ai.enabled = ai.GetComponent<CharacterDirector>() == iDriven;
		}

		public void Dispose()
		{
			Engine.Reset();
			if (ownsServer) Server.Dispose();
			try { Directory.Delete(DataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
