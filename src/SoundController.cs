using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds at the volume the options set. Each SoundEnum's clip is loaded from
/// Resources/Sounds/ under the enum's name. Menu, race, character and mount sounds are loaded at
/// start and kept; weapon sounds are loaded for the weapons taken into a race, stage sounds the
/// first time a stage plays them, and both are unloaded when the race is cleaned up.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundController : MonoBehaviour
{
	public static SoundController instance;

	/// <summary>
	/// Volume of each options setting: off, low, medium, high. The options panel cycles through
	/// these, so the count matches its labels.
	/// </summary>
	public static readonly float[] AUDIO_VOLUME = { 0f, 0.3f, 0.6f, 1f };

	/// <summary>
	/// Test mode: each WeaponManager appends, on Awake, source text listing the sounds its weapon
	/// uses (testAllWeaponSoundEnums), to be pasted into SetupWeaponSounds.
	/// </summary>
	public static bool needToPrintWeaponEnumsInTestMode = false;
	public string testAllWeaponSoundEnums = string.Empty;

	/// <summary>The same clip is not started again within this time (a burst of throws plays once).</summary>
	private const float MIN_REPEAT_TIME = 0.1f;
	private const string SOUND_PATH = "Sounds/";

	private static readonly SoundEnum[] stageSounds = { SoundEnum.FlamethrowerHit, SoundEnum.Electrocution1, SoundEnum.Electrocution2 };

	private AudioSource audioSource;
	private Dictionary<SoundEnum, AudioClip> loadedClips = new Dictionary<SoundEnum, AudioClip>();
	private Dictionary<AudioClip, float> lastPlayTimes = new Dictionary<AudioClip, float>();
	private Dictionary<WeaponID, List<SoundEnum>> allWeaponSounds = new Dictionary<WeaponID, List<SoundEnum>>();
	private List<SoundEnum> loadedWeaponSounds = new List<SoundEnum>();
	private List<SoundEnum> loadedStageSounds = new List<SoundEnum>();

	void Awake()
	{
		instance = this;
		audioSource = GetComponent<AudioSource>();
		audioSource.playOnAwake = false;
		SetupWeaponSounds();

		// Everything that is neither a weapon nor a stage sound is kept loaded.
		foreach (SoundEnum sound in System.Enum.GetValues(typeof(SoundEnum)))
		{
			if (!IsWeaponSound(sound) && System.Array.IndexOf(stageSounds, sound) < 0)
			{
				GetClip(sound);
			}
		}
	}

	/// <summary>The sounds each weapon uses (the test-mode listing prints them from the prefabs).</summary>
	private void SetupWeaponSounds()
	{
		allWeaponSounds[WeaponID.Goo] = new List<SoundEnum> { SoundEnum.SlowPadOil1, SoundEnum.SlowPadOil2 };
		allWeaponSounds[WeaponID.SmokeScreen] = new List<SoundEnum> { SoundEnum.SmokeScreenLoop };
		allWeaponSounds[WeaponID.TarZeppelin] = new List<SoundEnum> { SoundEnum.ZeppelinHover };
	}

	private bool IsWeaponSound(SoundEnum iSound)
	{
		foreach (List<SoundEnum> sounds in allWeaponSounds.Values)
		{
			if (sounds.Contains(iSound)) return true;
		}
		return false;
	}

	private AudioClip GetClip(SoundEnum iSound)
	{
		AudioClip clip;
		if (!loadedClips.TryGetValue(iSound, out clip))
		{
			clip = Resources.Load<AudioClip>(SOUND_PATH + iSound.ToString());
			loadedClips[iSound] = clip;
			if (System.Array.IndexOf(stageSounds, iSound) >= 0)
			{
				loadedStageSounds.Add(iSound);
			}
		}
		return clip;
	}

	public void LoadWeaponSounds(WeaponID iWeaponID)
	{
		List<SoundEnum> sounds;
		if (!allWeaponSounds.TryGetValue(iWeaponID, out sounds)) return;

		foreach (SoundEnum sound in sounds)
		{
			GetClip(sound);
			if (!loadedWeaponSounds.Contains(sound))
			{
				loadedWeaponSounds.Add(sound);
			}
		}
	}

	public void UnloadAllWeaponSounds()
	{
		UnloadSounds(loadedWeaponSounds);
	}

	public void UnloadAllStageSounds()
	{
		UnloadSounds(loadedStageSounds);
	}

	private void UnloadSounds(List<SoundEnum> iSounds)
	{
		foreach (SoundEnum sound in iSounds)
		{
			AudioClip clip;
			if (loadedClips.TryGetValue(sound, out clip))
			{
				loadedClips.Remove(sound);
				lastPlayTimes.Remove(clip);
				Resources.UnloadAsset(clip);
			}
		}
		iSounds.Clear();
	}

	#region Play

	/// <summary>A sound of the interface, not placed in the world.</summary>
	public AudioSource PlaySound(SoundEnum iSound)
	{
		float volume = GetVolume(1f);
		AudioClip clip = GetClip(iSound);
		if (volume <= 0f || !CanPlay(clip)) return null;

		audioSource.volume = volume;
		audioSource.PlayOneShot(clip);
		return audioSource;
	}

	/// <summary>Plays one of the sounds, picked at random.</summary>
	public AudioSource PlaySound(SoundEnum[] iSounds)
	{
		if (iSounds == null || iSounds.Length == 0) return null;
		return PlaySound(iSounds[Random.Range(0, iSounds.Length)]);
	}

	/// <summary>Plays on the object, following it while it moves.</summary>
	public AudioSource PlaySound(SoundEnum iSound, GameObject iObject)
	{
		return PlayClip(GetClip(iSound), iObject, iObject.transform.position, 1f);
	}

	public AudioSource PlaySound(SoundEnum iSound, GameObject iObject, float iVolume)
	{
		return PlayClip(GetClip(iSound), iObject, iObject.transform.position, iVolume);
	}

	public AudioSource PlaySound(SoundEnum[] iSounds, GameObject iObject)
	{
		if (iSounds == null || iSounds.Length == 0) return null;
		return PlaySound(iSounds[Random.Range(0, iSounds.Length)], iObject);
	}

	/// <summary>Plays where the position is, staying there.</summary>
	public AudioSource PlaySound(SoundEnum iSound, Vector3 iPosition)
	{
		return PlayClip(GetClip(iSound), null, iPosition, 1f);
	}

	public AudioSource PlaySound(SoundEnum[] iSounds, Vector3 iPosition)
	{
		if (iSounds == null || iSounds.Length == 0) return null;
		return PlaySound(iSounds[Random.Range(0, iSounds.Length)], iPosition);
	}

	/// <summary>A clip the caller holds itself (mounts set theirs in the editor).</summary>
	public AudioSource PlaySound(AudioClip iClip, GameObject iObject)
	{
		return PlayClip(iClip, iObject, iObject.transform.position, 1f);
	}

	public AudioSource PlaySound(AudioClip[] iClips, GameObject iObject)
	{
		if (iClips == null || iClips.Length == 0) return null;
		return PlaySound(iClips[Random.Range(0, iClips.Length)], iObject);
	}

	public AudioSource PlaySound(AudioClip iClip, Vector3 iPosition)
	{
		return PlayClip(iClip, null, iPosition, 1f);
	}

	/// <summary>
	/// Starts the clip on a source of its own, a child of the object when there is one, else at the
	/// position. The source is removed when the clip is over. Gives null when nothing was started
	/// (sound off, no clip, or the same clip just started).
	/// </summary>
	private AudioSource PlayClip(AudioClip iClip, GameObject iObject, Vector3 iPosition, float iVolume)
	{
		float volume = GetVolume(iVolume);
		if (volume <= 0f || !CanPlay(iClip)) return null;

		GameObject soundGO = new GameObject("Sound_" + iClip.name);
		if (iObject != null)
		{
			soundGO.transform.parent = iObject.transform;
		}
		soundGO.transform.position = iPosition;

		AudioSource source = soundGO.AddComponent<AudioSource>();
		source.clip = iClip;
		source.volume = volume;
		source.Play();
		Destroy(soundGO, iClip.length);
		return source;
	}

	private bool CanPlay(AudioClip iClip)
	{
		if (iClip == null) return false;

		float lastTime;
		if (lastPlayTimes.TryGetValue(iClip, out lastTime) && Time.time - lastTime < MIN_REPEAT_TIME)
		{
			return false;
		}
		lastPlayTimes[iClip] = Time.time;
		return true;
	}

	/// <summary>The sound volume the options set, times the caller's own volume.</summary>
	private float GetVolume(float iVolume)
	{
		int setting = AUDIO_VOLUME.Length - 1;
		if (PlayerModel.instance != null)
		{
			setting = PlayerModel.instance.optionsSoundVolume;
		}
		return AUDIO_VOLUME[setting] * iVolume;
	}

	#endregion
}
