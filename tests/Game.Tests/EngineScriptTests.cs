/*
 * Runs single game scripts through the engine's frame loop and checks their timing, their
 * destruction and their cloning. Each test starts from Engine.Reset in the constructor. The
 * assembly attribute turns off parallel runs because all tests use the one static Engine.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>First-commit scripts run through the engine stand-in's lifecycle.</summary>
	public class EngineScriptTests
	{
		/// <summary>
		/// Clears engine state so that objects and errors from earlier tests do not carry over.
		/// </summary>
		public EngineScriptTests() { Engine.Reset(); }

		[Fact]
		public void LightningFlipsItsBoltThenDestroysBoltAndItself()
		{
			Lightning lightning = new GameObject("Lightning").AddComponent<Lightning>();
			GameObject bolt = lightning.bolt.gameObject;
			// One step lets the script's startup run, which hides the bolt.
			Engine.Step(0.01f);
			Assert.False(bolt.activeSelf);

			lightning.PlayLightning();
			Assert.True(bolt.activeSelf);
			Assert.True(lightning.ps.isPlaying);
			// At 0.12 s the bolt has its normal scale and at 0.22 s its flipped scale; by 0.52 s
			// the bolt and the script are destroyed and compare equal to null.
			Engine.Run(0.12f, 0.01f);
			Assert.Equal(lightning.normalScale, lightning.bolt.scale);
			Engine.Run(0.1f, 0.01f);
			Assert.Equal(lightning.flippedScale, lightning.bolt.scale);
			Engine.Run(0.3f, 0.01f);
			Assert.True(bolt == null);
			Assert.True(lightning == null);
			Assert.Empty(Engine.errors);
		}

		[Fact]
		public void DestroyWaitsForTheEndOfTheFrame()
		{
			GameObject go = new GameObject("Magic");
			tk2dSprite sprite = go.AddComponent<tk2dSprite>();
			go.AddComponent<TigerMagicDestroyScript>();
			Engine.Run(0.5f, 0.1f);
			Assert.Equal(0.5f, sprite.color.a, 3);
			// At 0.9 s the object still exists; it is gone only after the following step.
			Engine.Run(0.4f, 0.1f);
			Assert.True(go != null);
			Engine.Step(0.1f);
			Assert.True(go == null);
			Assert.True(sprite == null);
		}

		[Fact]
		public void ACloneUsesItsOwnChildren()
		{
			SlowMagicAnimation original = new GameObject("SlowMagic").AddComponent<SlowMagicAnimation>();
			SlowMagicAnimation clone = (SlowMagicAnimation)Object.Instantiate(original, new Vector3(5, 0, 0), Quaternion.identity);
			Assert.NotSame(original.thing1, clone.thing1);
			Assert.Same(clone.transform, clone.thing1.transform.parent);
			// With the original disabled, only the clone animates, so the clone's child moves
			// while the original's stays at zero.
			original.enabled = false;
			Engine.Step(0.1f);
			Assert.Equal(Vector3.up * Mathf.Cos(1.2f), clone.thing1.transform.localPosition);
			Assert.Equal(Vector3.zero, original.thing1.transform.localPosition);
			// The clone's world position is its x offset of 5 plus the child's local movement.
			Assert.Equal(new Vector3(5, Mathf.Cos(1.2f), 0), clone.thing1.transform.position);
		}

		[Fact]
		public void QuakeDropsRocksAfterItsDelay()
		{
			GameObject rock = new GameObject("Rock");
			LavaQuakeScript quake = new GameObject("Quake").AddComponent<LavaQuakeScript>();
			quake.rockPrefabs = new List<GameObject> { rock };
			// With a fixed delay of 1 s, there are no rocks at 0.9 s and three children at 1.1 s,
			// the first at height 15.
			quake.quakeDelayMin = quake.quakeDelayMax = 1f;
			quake.numOfRocks = 3;
			Engine.Run(0.9f, 0.1f);
			Assert.Equal(0, quake.transform.childCount);
			Engine.Run(0.2f, 0.1f);
			Assert.Equal(3, quake.transform.childCount);
			Assert.Equal(15f, quake.transform.GetChild(0).position.y);
		}

		[Fact]
		public void FadeLoopRunsOnceThroughItsSteps()
		{
			GameObject go = new GameObject("Fade");
			tk2dSprite sprite = go.AddComponent<tk2dSprite>();
			go.AddComponent<SimpleFadeScript>();
			Engine.Run(1.0f, 0.01f);
			float rising = sprite.color.a;
			Engine.Run(0.9f, 0.01f);
			Assert.True(rising < sprite.color.a);
			Assert.Equal(1f, sprite.color.a, 3);
			float lowest = 1f;
			// 210 steps of 0.01 s cover the fade-out; the lowest alpha seen must reach 0.
			for (int i = 0; i < 210; i++) { Engine.Step(0.01f); lowest = Mathf.Min(lowest, sprite.color.a); }
			Assert.Equal(0f, lowest, 3);
		}
	}
}
