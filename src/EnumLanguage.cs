/*
 * Attaches a Language value, editable in the inspector, to a GameObject.
 */
using UnityEngine;

public class EnumLanguage : MonoBehaviour {
	public Language language;
}
