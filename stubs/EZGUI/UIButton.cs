// Stand-in for EZ GUI's UIButton: a clickable control; a click calls methodToInvoke on scriptWithMethodToInvoke.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	/// <summary>A whole tap on the control; nothing happens while it is disabled or inactive.</summary>
	public bool Press()
	{
		if (!this || !enabled || !gameObject.activeInHierarchy) return false;
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.SendMessage(methodToInvoke, this, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
