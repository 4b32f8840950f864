// The stage hazards and scenery: their places in the plainest working stage (host/Race.cs builds the ground,
// the start, the finish and the podium, then calls Place). Every stage has the background layer, its props and the
// moving scenery; the hazards follow the stage's theme (a set stage's number is its theme). The numbers are the
// plainest working values where the code's own initialisers cannot run (a move time of 0, no quake within a race).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Hazards
	{
		// The ground's top (as in host/Race.cs); a hazard stands on it. The racer respawns this far past a hazard.
		const float GroundTop = -4f, RespawnAhead = 4f;

		public static void Place(GameObject root)
		{
			// "Stage" + number or "Random" + theme.
			ThemeID theme = root.name.StartsWith("Random") ? (ThemeID)Enum.Parse(typeof(ThemeID), root.name.Substring(6))
				: (ThemeID)(int.Parse(root.name.Substring(5)) % 4);
			root.GetComponent<Stage>().theme = theme;
			Scenery(root.transform);
			// The first stage (the tutorial, a new player's first race) is a clear run.
			if (root.name == "Stage0") return;
			Transform track = Scenes.Child(root.transform, "Hazards").transform;
			switch (theme) {
				case ThemeID.Meadow:
					// A meadow stage shows each reaction: slowed, spiked, burned, fallen.
					Slow<AnimatedSlowHazard>(track, "animatedSlowHazard", 12f).images = Frames();
					Kill<DarkSpikeHazard>(track, "darkSpikeHazard", 26f);
					Fire(Kill<DarkFireHazard>(track, "darkFireHazard", 52f));
					Kill<FallHazard>(track, "fallHazard", 84f, "FallHazard");
					break;
				case ThemeID.PirateBay:
					Slow<AnimatedSlowHazard>(track, "animatedSlowHazard", 12f).images = Frames();
					Kill<AnimatedHazard>(track, "animatedHazard", 26f).images = Frames();
					Kill<FallHazard>(track, "fallHazard", 56f, "FallHazard");
					break;
				case ThemeID.Desert:
					Slow<DesertSlowHazard>(track, "desertSlowHazard", 12f);
					Kill<DesertClampHazard>(track, "desertClampHazard", 26f);
					DesertSpikeHazard spikes = Kill<DesertSpikeHazard>(track, "desertSpikeHazard", 56f);
					spikes.blades = new List<GameObject>();
					for (int i = 0; i < 3; i++)
						spikes.blades.Add(Place(spikes.transform, "blade" + i, i - 1f, 0f).gameObject);
					Kill<AnimatedHazard>(track, "animatedHazard", 86f).images = Frames();
					break;
				default:
					Kill<DarkBallHazard>(track, "darkBallHazard", 26f);
					Kill<DarkSpinnerHazard>(track, "darkSpinnerHazard", 56f);
					// The quake drops rocks in the background, now and again through the race.
					LavaQuakeScript quake = Scenes.Part<LavaQuakeScript>(track, "lavaQuake");
					quake.transform.localPosition = new Vector3(60f, GroundTop, 0f);
					quake.quakeDelayMin = 2f;
					quake.quakeDelayMax = 4f;
					quake.rockPrefabs = new List<GameObject> { Prefab("Stages/Parts/LavaRock", Rock) };
					break;
			}
		}

		/// <summary>A hazard that kills (tag Hazard, or FallHazard for a hole), with its respawn place just past it.</summary>
		static T Kill<T>(Transform track, string name, float x, string tag = "Hazard") where T : Hazard
		{
			T hazard = Trigger<T>(track, name, x, tag);
			// Beside the hazard, not under it, so a spinning hazard does not turn it.
			hazard.respawnPosition = Place(track, name + "Respawn", x + RespawnAhead, GroundTop);
			return hazard;
		}

		static T Slow<T>(Transform track, string name, float x) where T : SlowHazard
		{
			return Trigger<T>(track, name, x, "SlowHazard");
		}

		/// <summary>A part on the ground whose trigger reaches across every racer's lane.</summary>
		static T Trigger<T>(Transform track, string name, float x, string tag) where T : Component
		{
			GameObject go = Scenes.Child(track, name);
			go.tag = tag;
			go.transform.localPosition = new Vector3(x, GroundTop, 0f);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 1f, 0f);
			box.size = new Vector3(2f, 2f, 20f);
			go.AddComponent<tk2dSprite>();
			return go.AddComponent<T>();
		}

		/// <summary>An animated hazard's frames.</summary>
		static List<string> Frames() { return new List<string> { "hazardFrame1", "hazardFrame2" }; }

		/// <summary>The dark fire's flames: particle systems under it, which it hides and lights a while later.</summary>
		static void Fire(DarkFireHazard fire)
		{
			Scenes.Part<ParticleSystem>(fire.transform, "flames");
			Scenes.Part<ParticleSystem>(fire.transform, "embers");
		}

		/// <summary>A rock of the lava quake: it falls behind the track (the quake drops it 15 deep) and is gone after a while.</summary>
		static void Rock(GameObject root)
		{
			root.AddComponent<tk2dSprite>();
			root.AddComponent<Rigidbody>();
			root.AddComponent<AutoDestroyObject>().destroyTime = 3f;
		}

		/// <summary>
		/// What every stage has besides its track: a background layer of images that scrolls slower than the camera,
		/// props that may be left out, clouds, and the moving scenery that starts with the race.
		/// </summary>
		static void Scenery(Transform stage)
		{
			GameObject background = Scenes.Child(stage, "Background");
			background.transform.localPosition = new Vector3(-20f, 0f, 20f);
			ParallaxObject parallax = background.AddComponent<ParallaxObject>();
			parallax.parallaxAmountX = 0.5f;
			parallax.parallaxAmountY = 0.5f;
			BackgroundLayerScript layer = background.AddComponent<BackgroundLayerScript>();
			layer.minGap = 1f;
			layer.maxGap = 3f;
			layer.imageList = new List<GameObject>();
			for (int i = 0; i < 3; i++)
				layer.imageList.Add(Prefab("Stages/Parts/BackgroundImage" + i, BackgroundImage));

			for (int i = 0; i < 3; i++) {
				Transform prop = Place(stage, "prop" + i, 20f + 40f * i, GroundTop);
				prop.gameObject.AddComponent<tk2dSprite>();
				prop.gameObject.AddComponent<RandomBackgroundObject>().chanceToDisappear = 0.5f;
			}

			Transform clouds = Place(stage, "Clouds", 0f, 8f);
			for (int i = 0; i < 2; i++) {
				Transform cloud = Place(clouds, "cloud" + i, 0f, 0f);
				cloud.gameObject.AddComponent<tk2dSprite>();
				cloud.gameObject.AddComponent<PirateBayCloudScript>().delayStart = 5f * i;
			}

			MoveLinearScript platform = Place(stage, "movingPlatform", 40f, 2f).gameObject.AddComponent<MoveLinearScript>();
			platform.moveTime = 2f;
			platform.pauseTime = 0.5f;
			platform.moveVec = new Vector2(6f, 0f);
			MoveSineScript floater = Place(stage, "floatingRock", 70f, 4f).gameObject.AddComponent<MoveSineScript>();
			floater.moveTime = 3f;
			floater.moveVec = new Vector2(0f, 2f);
			MoveBatScript bat = Place(stage, "bat", 100f, 6f).gameObject.AddComponent<MoveBatScript>();
			bat.moveTimeX = 2f;
			bat.moveTimeY = 1f;
			bat.pauseTime = 0.5f;
			bat.moveVec = new Vector2(8f, 0.5f);
			bat.flipImage = true;
			foreach (Component mover in new Component[] { platform, floater, bat })
				mover.gameObject.AddComponent<tk2dSprite>();
		}

		/// <summary>An image of the background layer, 20 wide, standing at the layer's height.</summary>
		static void BackgroundImage(GameObject root)
		{
			root.AddComponent<tk2dSprite>();
			root.transform.localScale = new Vector3(20f, 10f, 1f);
			BackgroundImageScript image = root.AddComponent<BackgroundImageScript>();
			image.minY = -1f;
			image.maxY = 1f;
		}

		/// <summary>A prefab a stage's part names (its field, as the editor set it).</summary>
		static GameObject Prefab(string path, Action<GameObject> build)
		{
			Engine.RegisterPrefab(path, build);
			return Resources.Load(path) as GameObject;
		}

		static Transform Place(Transform parent, string name, float x, float y)
		{
			Transform t = Scenes.Child(parent, name).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}
	}
}
