using UnityEngine;

/// <summary>
/// Base of every panel. A shown panel is in PanelModel.allPanels, and while any panel is open the
/// world behind the panels does not take touches. parameter1 and parameter2 carry whatever the
/// panel's creator wants its button handlers to read back.
/// </summary>
public class PanelScript : MonoBehaviour
{
	public object parameter1;
	public object parameter2;
	
	public virtual void Show()
	{
		if(!PanelModel.allPanels.Contains(this))
		{
			PanelModel.allPanels.Add(this);
		}
		UpdateTouchable();
	}
	
	public virtual void Hide()
	{
		PanelModel.allPanels.Remove(this);
		UpdateTouchable();
	}
	
	/// <summary>
	/// Takes the panel off the open list at once; the object itself goes at the end of the frame.
	/// </summary>
	public void Destroy()
	{
		PanelModel.allPanels.Remove(this);
		UpdateTouchable();
		Destroy(gameObject);
	}
	
	/// <summary>
	/// The world camera takes touches again only when the last open panel is gone.
	/// </summary>
	protected static void UpdateTouchable()
	{
		if(MainCameraScript.instance != null)
		{
			MainCameraScript.instance.SetTouchable(PanelModel.allPanels.Count == 0);
		}
	}
}
