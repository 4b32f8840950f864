// Weapons in a race: each weapon's manager prefab (WeaponID + "Manager", the manager class of that weapon)
// and the weapons, projectiles and effects the managers instantiate, as the editor would have set them; and the item
// boxes of a stage, which hand out the equipped weapons.
using System;
using UnityEngine;

namespace Host
{
	public static class Weapons
	{
		/// <summary>Each weapon the shop sells: its manager class and the class of the weapon that manager makes.</summary>
		static readonly (WeaponID id, Type manager, Type weapon)[] table = {
			(WeaponID.Spear, typeof(SpearManager), typeof(SpearWeapon)),
			(WeaponID.BombBomb, typeof(WeaponManager), typeof(BombWeapon)),
			(WeaponID.NinjaStar, typeof(NinjaStarWeaponManager), typeof(NinjaStarWeapon)),
			(WeaponID.SlowMagic, typeof(WeaponManager), typeof(SlowMagicWeapon)),
			(WeaponID.Boomerang, typeof(WeaponManager), typeof(BoomerangWeapon)),
			(WeaponID.HomingMissile, typeof(HomingMissileWeaponManager), typeof(HomingMissileWeaponScript)),
			(WeaponID.GiantFireball, typeof(GiantFireballWeaponManager), typeof(GiantFireballWeapon)),
			(WeaponID.IceMagic, typeof(IceMagicManager), typeof(IceMagicWeapon)),
			(WeaponID.SlowGun, typeof(SlowGunWeaponManager), typeof(SlowGunWeapon)),
			(WeaponID.LightningDrone, typeof(LightningDroneManager), typeof(LightningDroneWeapon)),
			(WeaponID.SpeedBoost, typeof(CloseCombatWeaponManager), typeof(SpeedBoostWeapon)),
			(WeaponID.Chainsaw, typeof(CloseCombatWeaponManager), typeof(ChainsawWeaponScript)),
			(WeaponID.TigerMagic, typeof(TigerMagicWeaponManager), typeof(TigerMagic)),
			(WeaponID.FlameThrower, typeof(CloseCombatWeaponManager), typeof(FlameThrowerWeapon)),
			(WeaponID.PoisonNova, typeof(PoisonNovaManager), typeof(PoisonNovaWeapon)),
			(WeaponID.LandMine, typeof(MineWeaponManager), typeof(MineWeapon)),
			(WeaponID.Goo, typeof(WeaponManager), typeof(GooWeapon)),
			(WeaponID.TimeBomb, typeof(WeaponManager), typeof(TimeBombWeapon)),
			(WeaponID.SmokeScreen, typeof(SmokeScreenWeaponManager), typeof(SmokeBombWeapon)),
			(WeaponID.FakeItemBox, typeof(FakeItemBoxWeaponManager), typeof(FakeItemBoxWeapon)),
			(WeaponID.TarZeppelin, typeof(TarZeppelinWeaponManager), typeof(ZeppelinWeapon)),
			(WeaponID.SkullMagic, typeof(SkullMagicManager), typeof(SkullMagicWeapon)),
			(WeaponID.Lightning, typeof(LightningManager), typeof(LightningWeapon)),
			(WeaponID.BallAndChain, typeof(BallAndChainManager), typeof(BallAndChainWeapon)),
			(WeaponID.Polymorph, typeof(PolymorphManager), typeof(PolymorphWeapon)),
		};

		public static void Register()
		{
			foreach (var w in table) {
				WeaponID id = w.id;
				Type weaponClass = w.weapon;
				Engine.RegisterPrefab("Prefabs/Weapons/" + id, root => Weapon(root, weaponClass, id));
				Type managerClass = w.manager;
				Engine.RegisterPrefab(id + "Manager", root => {
					root.AddComponent<PhotonView>();
					WeaponManager manager = (WeaponManager)root.AddComponent(managerClass);
					manager.weaponID = id;
					manager.weaponPrefab = Resources.Load("Prefabs/Weapons/" + id) as GameObject;
					MineWeaponManager mines = manager as MineWeaponManager;
					if (mines != null) mines.prefabName = "Prefabs/Weapons/" + id;
					GiantFireballWeaponManager fireball = manager as GiantFireballWeaponManager;
					if (fireball != null) fireball.weaponPrefabForBrightStage = manager.weaponPrefab;
					SlowGunWeaponManager slowGun = manager as SlowGunWeaponManager;
					if (slowGun != null) slowGun.slowGunPrefab = Resources.Load("Prefabs/Weapons/SlowGunGun") as GameObject;
					// The boosts' editor numbers, as WeaponInfo.txt gives them: the held weapon lives as long as the boost.
					CloseCombatWeaponManager boost = manager as CloseCombatWeaponManager;
					if (boost != null) {
						boost.boostAmount = 1.5f;
						boost.boostRate = 2f;
						boost.boostDuration = 3f;
					}
				});
			}
			Engine.RegisterPrefab("Prefabs/Weapons/SlowGunGun", root => root.AddComponent<SlowGunGun>());
			Engine.RegisterPrefab("Prefabs/Weapons/LightningBolt", root => root.AddComponent<Lightning>());
			Engine.RegisterPrefab("Prefabs/Weapons/Effect", root => root.AddComponent<ParticleSystem>());
			// A hit racer's ragdoll: its parts fly on their own bodies, each with its sprite.
			foreach (CharacterCustomization customization in Enum.GetValues(typeof(CharacterCustomization)))
				Engine.RegisterPrefab("Prefabs/Ragdolls/" + customization + "/Ragdoll", Ragdoll);
			Engine.RegisterPrefab("Prefabs/Weapons/TarBomb", root => Weapon(root, typeof(TarBombWeapon), WeaponID.TarZeppelin));
		}

		static readonly WeaponID[] slowWeapons = { WeaponID.SlowMagic, WeaponID.IceMagic, WeaponID.SlowGun, WeaponID.Goo, WeaponID.SmokeScreen, WeaponID.SkullMagic };

		/// <summary>The weapons' fields that hold an effect they instantiate.</summary>
		static readonly string[] effects = {
			"CreatePSOnCharacterHit", "CreatePSOnCharacterAttack", "CreatePSOnHitGroundOrHazard", "CreatePSOnDestoy", "explosionPrefab",
			"explosionPS", "cursePS", "destroyPS", "destroyPSPrefab", "attackPSPrefab", "hitCharacterPS", "attackCharacterPSPRefab",
			"attachFirePSPrefab", "SlowPSEnter", "SlowPSExit", "sickPSPrefab", "summonChickenPS", "createChickenPS", "prefabSpearSprite",
			"createPSPrefab", "attachCharacterPSPRefab", "attachToCharacterPSPrefab"
		};

		static void Ragdoll(GameObject root)
		{
			CharacterRagdoll ragdoll = root.AddComponent<CharacterRagdoll>();
			GameObject[] parts = new GameObject[6];
			string[] names = { "head", "body", "leftFoot", "rightFoot", "leftArm", "rightArm" };
			for (int i = 0; i < parts.Length; i++) {
				parts[i] = Scenes.Child(root.transform, names[i]);
				parts[i].AddComponent<Rigidbody>();
				parts[i].AddComponent<tk2dSprite>();
			}
			ragdoll.head = parts[0]; ragdoll.body = parts[1]; ragdoll.leftFoot = parts[2];
			ragdoll.rightFoot = parts[3]; ragdoll.leftArm = parts[4]; ragdoll.rightArm = parts[5];
		}

		/// <summary>A weapon: its class with its id, its sprite, and a trigger on the weapon itself that meets the racers.</summary>
		static void Weapon(GameObject root, Type weaponClass, WeaponID id)
		{
			if (weaponClass == typeof(MineWeapon)) root.AddComponent<PhotonView>();
			Rigidbody body = root.AddComponent<Rigidbody>();
			body.useGravity = false;
			BoxCollider box = root.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1.5f, 1.5f, 2f);
			GameObject visuals = Scenes.Child(root.transform, "weaponVisualsGO");
			visuals.AddComponent<tk2dSprite>();
			Weapon weapon = (Weapon)root.AddComponent(weaponClass);
			weapon.weaponID = id;
			weapon.weaponCollider = box;
			weapon.weaponVisualsGO = visuals;
			// The effects a weapon instantiates are prefabs of their own, not parts of the weapon.
			GameObject effect = Resources.Load("Prefabs/Weapons/Effect") as GameObject;
			foreach (System.Reflection.FieldInfo f in weaponClass.GetFields())
				if (Array.IndexOf(effects, f.Name) >= 0)
					f.SetValue(weapon, f.FieldType == typeof(GameObject) ? (object)effect : effect.GetComponent<ParticleSystem>());
				else if (f.FieldType == typeof(ParticleSystem[]) && f.GetValue(weapon) == null)
					f.SetValue(weapon, new ParticleSystem[0]);
			// The slow weapons' editor numbers, as WeaponInfo.txt gives them; the amount is a debuff, below 0 (as a slow pad's).
			if (Array.IndexOf(slowWeapons, id) >= 0) {
				weapon.isSlowWeapon = true;
				weapon.slowAmount = -0.5f;
				weapon.deccelerationRate = 1f;
				weapon.slowDuration = 2f;
			}
			// The reactions the editor gave: the flame thrower burns, the chicken takes the racer's place.
			if (weapon is FlameThrowerWeapon) weapon.reactionID = ReactionID.Burn;
			// The chicken's collider is solid: a racer it touches meets it as a collision, which it leaves alone.
			if (weapon is PolymorphWeapon) { weapon.reactionID = ReactionID.NoRagdoll; box.isTrigger = false; }
			if (weapon is PoisonNovaWeapon) visuals.AddComponent<ParticleSystem>();
			if (weapon is CloseCombatWeaponScript) visuals.AddComponent<CloseCombatSpriteContainer>();
			LightningWeapon lightning = weapon as LightningWeapon;
			if (lightning != null) lightning.lightningPrefab = Resources.Load("Prefabs/Weapons/LightningBolt") as GameObject;
			ZeppelinWeapon zeppelin = weapon as ZeppelinWeapon;
			if (zeppelin != null) zeppelin.tarBombPrefab = Resources.Load("Prefabs/Weapons/TarBomb") as GameObject;
		}

		/// <summary>
		/// A stage's parts for weapons: its ground on the objects' layer (11, where mines look for it), and an item box
		/// every 20 along the track, at a racer's height above the ground's top.
		/// </summary>
		public static void Stage(Transform stage, float groundTop)
		{
			stage.Find("Ground").gameObject.layer = 11;
			for (float x = 10f; x < 110f; x += 20f) {
				GameObject box = Scenes.Child(stage, "ItemBox" + x);
				box.tag = "ItemBox";
				box.transform.localPosition = new Vector3(x, groundTop + 1.5f, 0f);
				box.AddComponent<BoxCollider>().isTrigger = true;
				box.AddComponent<ItemBox>();
			}
		}
	}
}
