// Mounts in a race: the mount prefab of each monster and evolution, the objects the mounts spawn (goo, bombs,
// fire patches, ice patches) and the stars on the stage that fill the mount bar, as the editor would have set them.
using System;
using UnityEngine;

namespace Host
{
	public static class Mounts
	{
		/// <summary>Stars on the plainest stage: a row along the track, enough for the dearest mount (Documents/MonsterInfo).</summary>
		const int StarCount = 32;
		const float StarsFromX = 0f, StarSpacing = 3f;

		public static void Register()
		{
			// Every racer rides its mount's prefab (hidden until mounted): the monster's own Mount class, by evolution.
			foreach (MonsterID monster in Enum.GetValues(typeof(MonsterID))) {
				Type mountClass = typeof(Mount).Assembly.GetType("Mount" + monster) ?? typeof(Mount);
				for (int evolution = 1; evolution <= 3; evolution++)
					Engine.RegisterPrefab("Prefabs/Mounts/Mount" + monster + evolution, root => MountPrefab(root, mountClass));
			}
			Engine.RegisterPrefab("Prefabs/Mounts/CamelGoo", root => {
				Trigger(root, 1.5f);
				MountCamelGoo goo = root.AddComponent<MountCamelGoo>();
				goo.padScript = root.AddComponent<StagePads>();
			});
			Engine.RegisterPrefab("Prefabs/Mounts/YellowBirdBomb", root => {
				Trigger(root, 1f);
				MountYellowBirdBomb bomb = root.AddComponent<MountYellowBirdBomb>();
				bomb.explosionCollider = Trigger(root, 6f);
				bomb.explosionCollider.enabled = false;
			});
			Engine.RegisterPrefab("Prefabs/Mounts/TigerFirePatch", root => {
				Trigger(root, 1.5f);
				MountTigerFirePatch patch = root.AddComponent<MountTigerFirePatch>();
				patch.destroyScript = root.AddComponent<AutoDestroyObject>();
				patch.firePS = new[] { Scenes.Part<ParticleSystem>(root.transform, "firePS") };
			});
			Engine.RegisterPrefab("Prefabs/Mounts/BlueDragonIcePatch", root => {
				Trigger(root, 1.5f);
				root.AddComponent<StagePads>();
			});
		}

		/// <summary>
		/// A mount: its movie, its attack box (the first collider, over the rider and a little ahead) and the parts its class
		/// needs. Every collider of a mount sits on its root, so what it meets is told to the Mount. Prefab references point
		/// at the spawned objects' prefabs; effects that a mount detaches carry their disabled AutoDestroyObject.
		/// </summary>
		static void MountPrefab(GameObject root, Type mountClass)
		{
			root.AddComponent<MeshRenderer>();
			root.AddComponent<MountLWFSprite>();
			BoxCollider attack = Trigger(root, 4f);
			attack.center = new Vector3(1f, 2.25f, 0f);
			attack.size = new Vector3(5f, 4.5f, 20f);
			Mount mount = (Mount)root.AddComponent(mountClass);
			if (mount is MountBigFoot) {
				MountBigFoot bigFoot = (MountBigFoot)mount;
				bigFoot.slamCollider = Trigger(root, 10f);
				bigFoot.slamCollider.enabled = false;
			} else if (mount is MountTriceratops) {
				MountTriceratops triceratops = (MountTriceratops)mount;
				triceratops.bigCollider = Trigger(root, 10f);
				triceratops.smallCollider = Trigger(root, 6f);
			} else if (mount is MountCamel) {
				MountCamel camel = (MountCamel)mount;
				camel.weaponPrefab = Resources.Load("Prefabs/Mounts/CamelGoo") as GameObject;
				camel.FirePosition = Place(root, "FirePosition", -1.5f, 3f);
				camel.weaponsToCreate = 5;
				camel.mountDoesSlowAttack = true;
			} else if (mount is MountYellowBird) {
				MountYellowBird bird = (MountYellowBird)mount;
				bird.YellowBirdBombPrefab = Resources.Load("Prefabs/Mounts/YellowBirdBomb") as GameObject;
				bird.BombPosition = Place(root, "BombPosition", 0f, 4f);
				bird.bombsToCreate = 3;
			} else if (mount is MountTiger) {
				MountTiger tiger = (MountTiger)mount;
				tiger.firePatchPrefab = Resources.Load("Prefabs/Mounts/TigerFirePatch") as GameObject;
				tiger.patchSpawn = Place(root, "patchSpawn", -1f, 1f);
				tiger.patchLifetime = 3f;
			} else if (mount is MountFireDragon) {
				((MountFireDragon)mount).attackPS = DetachedEffect(root, "attackPS");
			} else if (mount is MountBlueDragon) {
				MountBlueDragon blueDragon = (MountBlueDragon)mount;
				blueDragon.attackPS = DetachedEffect(root, "attackPS");
				blueDragon.icePatchPrefab = Resources.Load("Prefabs/Mounts/BlueDragonIcePatch") as GameObject;
				blueDragon.mouthPosition = Place(root, "mouthPosition", 1.5f, 2f);
			}
		}

		/// <summary>
		/// A stage's parts for mounts: its ground on the layer the mounts' objects look for (11), and its stars, coins (tag
		/// "Coin") in a row at a runner's height above the ground's top.
		/// </summary>
		public static void Stage(Transform stage, float groundTop)
		{
			stage.Find("Ground").gameObject.layer = 11;
			for (int i = 0; i < StarCount; i++) {
				GameObject star = Place(stage.gameObject, "Star" + i, StarsFromX + i * StarSpacing, groundTop + 1.5f).gameObject;
				star.tag = "Coin";
				Trigger(star, 1f);
				star.AddComponent<CoinScript>();
			}
		}

		static BoxCollider Trigger(GameObject go, float size)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(size, size, 20f);
			return box;
		}

		static Transform Place(GameObject parent, string name, float x, float y)
		{
			Transform t = Scenes.Child(parent.transform, name).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}

		static ParticleSystem DetachedEffect(GameObject root, string name)
		{
			ParticleSystem ps = Scenes.Part<ParticleSystem>(root.transform, name);
			ps.gameObject.AddComponent<AutoDestroyObject>().enabled = false;
			return ps;
		}
	}
}
