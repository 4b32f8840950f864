// Stand-in for EZ GUI's UIScrollList: holds its items as children, laid out one after another from its origin along
// its direction (down for a vertical list, right for a horizontal one), itemSpacing apart. Nothing is drawn or scrolled.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }

	public ORIENTATION orientation = ORIENTATION.VERTICAL;
	public float itemSpacing;
	/// <summary>How far past its ends the list may be dragged, in world units.</summary>
	public float overscrollAllowance = 0.5f;
	public Camera renderCamera;
	[SerializeField] List<UIListItemContainer> items = new List<UIListItemContainer>();

	public int Count { get { return items.Count; } }
	public UIListItemContainer GetItem(int index) { return index >= 0 && index < items.Count ? items[index] : null; }

	public void AddItem(UIListItemContainer item) { InsertItem(item, items.Count); }

	/// <summary>Puts the item at the index (clamped to the list), makes it a child of the list and lays the list out again.</summary>
	public void InsertItem(UIListItemContainer item, int index)
	{
		if (item == null) return;
		items.Remove(item);
		index = Mathf.Clamp(index, 0, items.Count);
		items.Insert(index, item);
		item.transform.SetParent(transform, false);
		PositionItems();
	}

	/// <summary>Takes the item at the index out of the list, destroying it if asked.</summary>
	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count) return;
		UIListItemContainer item = items[index];
		items.RemoveAt(index);
		if (item != null) {
			if (destroy) Destroy(item.gameObject);
			else item.transform.SetParent(null, true);
		}
		PositionItems();
	}

	/// <summary>Empties the list, destroying its items if asked.</summary>
	public void ClearList(bool destroy)
	{
		while (items.Count > 0) RemoveItem(items.Count - 1, destroy);
	}

	/// <summary>Places each item just after the one before it.</summary>
	public void PositionItems()
	{
		items.RemoveAll(i => i == null);
		float offset = 0f;
		foreach (UIListItemContainer item in items) {
			float length = item.Length(orientation);
			item.transform.localPosition = orientation == ORIENTATION.VERTICAL ? new Vector3(0, -offset, 0) : new Vector3(offset, 0, 0);
			item.Index = items.IndexOf(item);
			item.List = this;
			offset += length + itemSpacing;
		}
	}
}
