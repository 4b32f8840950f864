/*
 * When the tk2dButton on the same object is pressed, the last Everyplay recording is shown; if
 * there is no such button, nothing is hooked up.
 */
using UnityEngine;

public class ReplayButtonScript : MonoBehaviour
{
  private void Start()
  {
    tk2dButton button = this.gameObject.GetComponent<tk2dButton>();
    if (button != null)
    {
      button.ButtonPressedEvent += this.OnReplayButtonPressed;
    }
  }

  private void OnReplayButtonPressed(tk2dButton source)
  {
    EveryplayController.ShowLastRecording();
  }
}
