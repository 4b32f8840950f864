using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the stage of a race and holds it while the race runs. A set stage is the prefab
/// "Stages/Stage" + its number (stage 0 is the tutorial stage); a random stage is the prefab
/// "Stages/Random" + its theme, built with the seed every racer shares, so each racer's copy is the
/// same. Moving stage objects listen to syncStageObjectsDelegate and start together at the race start.
/// </summary>
public class StageController : MonoBehaviour
{
	public static StageController instance;

	public delegate void SyncStageObjectsDelegate(double iStartTime);
	public SyncStageObjectsDelegate syncStageObjectsDelegate;

	private const string STAGE_PATH = "Stages/";
	private const string SET_STAGE_PREFIX = "Stage";
	private const string RANDOM_STAGE_PREFIX = "Random";
	// A random stage has no set stage number.
	private const int NO_SET_STAGE = -1;

	public AudioSource stageMusic;

	public Stage currentStage { get; private set; }
	public int currentSetStageID { get; private set; }
	public ThemeID currentStageTheme { get; private set; }

	void Awake()
	{
		instance = this;
		currentSetStageID = NO_SET_STAGE;
	}

	public void LoadSetStage(int iStageID)
	{
		LoadStage(STAGE_PATH + SET_STAGE_PREFIX + iStageID);
		currentSetStageID = iStageID;
		currentStageTheme = currentStage.theme;
	}

	public void LoadRandomStage(StageParameter iParameters)
	{
		// Every racer seeds the same way, so the random parts of the stage come out the same.
		Random.seed = iParameters.seed;
		LoadStage(STAGE_PATH + RANDOM_STAGE_PREFIX + iParameters.theme);
		currentSetStageID = NO_SET_STAGE;
		currentStageTheme = iParameters.theme;
	}

	private void LoadStage(string iPath)
	{
		DestroyCurrentStage();

		GameObject stagePrefab = Resources.Load(iPath) as GameObject;
		GameObject stageGO = Instantiate(stagePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		currentStage = stageGO.GetComponent<Stage>();

		// The background layers are laid out over the whole width the camera travels.
		float stageLength = currentStage.GetLength();
		foreach (BackgroundLayerScript layer in stageGO.GetComponentsInChildren<BackgroundLayerScript>())
		{
			layer.ConstructImages(stageLength);
		}
	}

	/// <summary>
	/// Tells the stage's moving objects when the race starts (in PhotonNetwork.time), so they move in
	/// step on every racer's screen.
	/// </summary>
	public void SyncCurrentStage(double iStartTime)
	{
		if (syncStageObjectsDelegate != null)
		{
			syncStageObjectsDelegate(iStartTime);
		}
	}

	public void DestroyCurrentStage()
	{
		if (currentStage != null)
		{
			Destroy(currentStage.gameObject);
			currentStage = null;
		}
		currentSetStageID = NO_SET_STAGE;
	}

	public List<CameraZoomTransform> GetCurrentStageCameraZoomTransforms()
	{
		return currentStage.cameraZoomTransforms;
	}

	public List<ParallaxObject> GetCurrentStageParallaxObjects()
	{
		return currentStage.parallaxObjects;
	}

	public void PlayStageMusic()
	{
		stageMusic.clip = currentStage.music;
		stageMusic.loop = true;
		stageMusic.volume = SoundController.AUDIO_VOLUME[PlayerModel.instance.optionsMusicVolume];
		stageMusic.Play();
	}

	public void StopStageMusic()
	{
		stageMusic.Stop();
	}
}
