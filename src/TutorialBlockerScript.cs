/*
 * Shows either this object's renderer or the main-camera blocker's renderer, never both, depending
 * on the layer flag.
 */
using UnityEngine;

public class TutorialBlockerScript : MonoBehaviour {
    public GameObject mainCameraBlocker;

    public void Initialize(bool objectOnDefaultLayer)
    {
        renderer.enabled = !objectOnDefaultLayer;
        mainCameraBlocker.renderer.enabled = objectOnDefaultLayer;
    }
}
