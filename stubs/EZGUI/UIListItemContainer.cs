// Stand-in for EZ GUI's UIListItemContainer: an object that a UIScrollList holds as one of its items.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour
{
	/// <summary>The item's place in its list, and the list (null when it is in none).</summary>
	public int Index;
	public UIScrollList List;

	/// <summary>The item's extent along the list's direction: its BoxCollider's size when it has one, else one unit.</summary>
	public float Length(UIScrollList.ORIENTATION orientation)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Vector3 size = box == null ? Vector3.one : Vector3.Scale(box.size, transform.localScale);
		return Mathf.Abs(orientation == UIScrollList.ORIENTATION.VERTICAL ? size.y : size.x);
	}
}
