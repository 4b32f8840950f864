/*
 * Base class for town panels that keeps at most one base panel open through the static
 * currentPanel. Show snaps the panel on screen, hides the previously current base panel and may
 * start a tutorial chosen by the panel's concrete type; Hide clears currentPanel and plays an exit
 * animation that ends with the panel off screen. Building buttons check currentPanel so a second
 * panel is not opened.
 */
using UnityEngine;
using System;
using System.Collections;
 
public class TownPanel : PanelScript
{
	/// <summary>
	/// Only base panels take part in the one-open-panel rule; other panels show and hide without
	/// touching currentPanel.
	/// </summary>
	public bool isBasePanel = true;
    public static TownPanel currentPanel = null;
    public Vector3 panelPositionOffscreen = new Vector3(0, 100, 0);		//starting position for all panels when they are shown
    public Vector3 panelPositionOnscreen = new Vector3(0, 0, 0);
    public tk2dButton closeButton;
    public tk2dButton bigCloseButton;
    public SpriteText panelLabel;
    public SpriteText panelText;

    protected bool loaded = false;
	
	virtual protected void Start()
	{
		// Set the camera
		if(closeButton != null)
			closeButton.ButtonPressedEvent += CloseButtonHandler;
		if(bigCloseButton != null)
			bigCloseButton.ButtonPressedEvent += CloseButtonHandler;
		
		// Both close buttons take their input through the HUD camera when one exists, and either
		// one runs CloseButtonHandler.
		if(HUD.instance != null && HUD.instance.hudCamera != null) {
			if(closeButton != null)
				closeButton.viewCamera = HUD.instance.hudCamera;
			
			if(bigCloseButton != null)	
				bigCloseButton.viewCamera = HUD.instance.hudCamera;
		}
	}
	
	#region Virtual Functions
	/// <summary>
	/// Marks the panel as loaded; subclasses override this to fill in their content.
	/// </summary>
	virtual public void LoadPanel()
	{
		loaded = true;
	}
	#endregion

    #region Show/Hide Functions
	override public void Show()
	{
		base.Show();

		// Make sure only one of this panel is going to be opened at a single time
			if(isBasePanel) {
				// If this panel is already current it is not hidden, and it stays
				// current.
				if(currentPanel != null && currentPanel != this)
					currentPanel.Hide();
				
				// Assigned after hiding the old panel, because that panel's Hide sets currentPanel
				// to null.
				currentPanel = this;
			}
		
		// Do the enter effect
		EnterPanelInstant();
	}

    override public void Hide()
	{
		base.Hide();
		
		if(isBasePanel)
			currentPanel = null;
		
		StartCoroutine(ExitPanel());
	}
	
	private void EnterPanelInstant() {
		
		gameObject.transform.localPosition = panelPositionOnscreen;
		
		// Handle Tutorial Stuff
		Type theType = GetType();
		// Compares the exact runtime type, so subclasses of these panels do not start the
		// tutorial.
		if(theType == typeof(AcademyPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial4);
		} else if(theType == typeof(MonsterShopPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial7);
		} else if(theType == typeof(RingShopPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial8);
		}
	}
    
	/// <summary>
	/// Animated counterpart of EnterPanelInstant: fades the big close button in from transparent
	/// over 0.1 s, scales from 0.95 to 1.05 and back to 1 in two 0.1 s steps, then runs the same
	/// tutorial check.
	/// </summary>
	private IEnumerator EnterPanel()
	{
		gameObject.transform.localPosition = panelPositionOnscreen;
		
		if(bigCloseButton != null) {
			// Fade the panel in
			tk2dSprite closeButtonSprite = bigCloseButton.GetComponent<tk2dSprite>();
			if(closeButtonSprite != null) {
				Color closeButtonColor = closeButtonSprite.color;
				closeButtonColor.a = 0.0f;
				closeButtonSprite.color = closeButtonColor;
			}
			
			GHTool.FadeTo(bigCloseButton.gameObject, 1, 0.1f);
		}

		// Bounce
		GHTool.Scale(gameObject, new Vector3(0.95f, 0.95f, 1.0f), new Vector3(1.05f, 1.05f, 1.0f), 0.1f);

		// Unbounce
		yield return new WaitForSeconds(0.1f);
		GHTool.ScaleTo(gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.1f);

		// Handle Tutorial Stuff
		Type theType = GetType();
		if(theType == typeof(AcademyPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial4);
		} else if(theType == typeof(MonsterShopPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial7);
		} else if(theType == typeof(RingShopPanel)) {
			TutorialModel.instance.CheckAndStartTutorial(TutorialID.Tutorial8);
		}
	}

	private IEnumerator ExitPanel()
	{	
		//fade close button to 0
		if(bigCloseButton != null)
			GHTool.FadeTo(bigCloseButton.gameObject, 0.0f, 0.1f);
		
		//shrink to 0.8f
		GHTool.ScaleTo(gameObject, new Vector3(0.8f, 0.8f, 1f), 0.1f);

		// waitfor the shrink
		yield return new WaitForSeconds(0.1f);
		// Moved off screen only after the 0.1 s shrink ends; the scale and close-button fade are
		// then restored so the next Show starts at normal size and full opacity.
		gameObject.transform.localPosition = panelPositionOffscreen;
	
		// Unshrink
		if(bigCloseButton != null)
			GHTool.FadeTo(bigCloseButton.gameObject, 1, 0.2f);
		GHTool.ScaleTo(gameObject, new Vector3(1f, 1f, 1f), 0.1f);
	}
	#endregion
	
	#region Button Handlers
	private void CloseButtonHandler(tk2dButton sender)
	{
		SoundController.instance.PlaySound(SoundEnum.TapButton1);
		Hide();	
	}
	#endregion
}
