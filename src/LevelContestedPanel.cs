/*
 * Shows a panel that slides in from above and can send the map camera to a stage. LoadSummary
 * stores the stage ID, Show springs the panel down to its resting spot, and the show button hides
 * the panel and centers the map on that stage.
 */
using UnityEngine;

public class LevelContestedPanel : MonoBehaviour
{
	public Map map;
	public tk2dButton showButton;
	public tk2dButton closeButton;
	public tk2dButton backCloseButton;

	public SpriteText titleText;
	public SpriteText descriptionText;

	public SpriteText showText;

	Vector3 initalPosition = Vector3.zero;
    int levelID;

    void Start()
    {
        showButton.ButtonPressedEvent += ShowButtonHandler;
        closeButton.ButtonPressedEvent += CloseButtonHandler;
        backCloseButton.ButtonPressedEvent += CloseButtonHandler;

        Camera hudCamera = HUD.instance.hudCamera;
        // The HUD camera's position at Start becomes the resting spot that Show animates back to.
        initalPosition = hudCamera.transform.position;
        showButton.viewCamera = hudCamera;
        closeButton.viewCamera = hudCamera;
        backCloseButton.viewCamera = hudCamera;

        Hide();
    }

	public void LoadSummary(int levelID) {
        this.levelID = levelID;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        
        transform.position = initalPosition + (Vector3.up * 30f);
        GHTool.MoveTo(gameObject, initalPosition,
           EZAnimation.EASING_TYPE.Spring, 1, 0);
    }

    public void Hide()
    {
        // Stops any running move tween before disabling the object.
        GHTool.StopAnimation(gameObject);
        gameObject.SetActive(false);
    }

    void ShowButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        Hide();
        map.CenterCameraToStage(levelID);
    }

    void CloseButtonHandler(tk2dButton sender)
    {
        SoundController.instance.PlaySound(SoundEnum.TapButton1);
        Hide();
    }

}
