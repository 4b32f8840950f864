/*
 * Tints every tk2dSprite beneath this object dark grey when it starts and resets them to white
 * when it is destroyed.
 */
using UnityEngine;

public class BurnedReactionHelper : MonoBehaviour
{
  private static GameObject burnPSPrefab;
  /// <summary>
  /// Shared by all instances; 0.3 on each channel gives a dark grey tint.
  /// </summary>
  private static Color burnedColor = new Color(.3f, .3f, .3f);

  private tk2dSprite[] sprites;
  private GameObject burnPSGO;
  private CharacterRagdoll ragdoll;

  public void SetRagdollScript(CharacterRagdoll ragdoll)
  {
    this.ragdoll = ragdoll;
  }

  // Use this for initialization
  void Start()
  {
    sprites = GetComponentsInChildren<tk2dSprite>();
    foreach (tk2dSprite sprite in sprites)
    {
      sprite.color = burnedColor;
    }
  }

  void OnDestroy()
  {
    foreach(tk2dSprite sprite in sprites)
    {
      sprite.color = Color.white;
    }
  }
}
