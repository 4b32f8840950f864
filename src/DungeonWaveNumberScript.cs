using UnityEngine;

/// <summary>
/// The wave number shown over the countdown of a dungeon race; hidden when the race starts.
/// </summary>
public class DungeonWaveNumberScript : MonoBehaviour
{
	public SpriteText waveText;

	/// <summary>
	/// Dungeon stages are numbered below zero (wave 1 is stage -1), so the wave is shown without
	/// the sign.
	/// </summary>
	public void SetText(int iWaveNumber)
	{
		waveText.Text = LocalizationModel.instance.GetLocalizedString("WAVE") + " " + Mathf.Abs(iWaveNumber);
	}

	public void ShowWaveNumber()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		GHTool.StopAnimation(gameObject);
		GHTool.ScaleTo(gameObject, Vector3.one, 0.3f);
	}

	public void HideWaveNumber()
	{
		GHTool.StopAnimation(gameObject);
		gameObject.SetActive(false);
	}
}
