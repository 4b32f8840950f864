/*
 * Moves this object from where it spawns to the race HUD's mount bar star icon over travelTime
 * seconds, then hides its sprite, pulses that icon and destroys itself two seconds later.
 */
using UnityEngine;

public class MountBarCollectPSScript : MonoBehaviour
{
    public tk2dSprite sprite;

    private Vector3 targetPosition = Vector3.zero;
    private Vector3 startPosition = Vector3.zero;

    private float startTime;
    private float travelTime = 0.5f;
    private bool finished;

    private void Start()
    {
        targetPosition = RaceHUD.instance.mountBar.starIcon.transform.position;
        startPosition = transform.position;
        startTime = Time.time;
    }

    void Update()
    {
        if (finished)
        {
            return;
        }

        // Fraction of travel done; Slerp clamps it, so the frame that passes 1 lands on the
        // target.
        float distCovered = (Time.time - startTime) / travelTime;

        if (distCovered > 1.0f)
        {
            finished = true;
            sprite.gameObject.SetActive(false);
            RaceHUD.instance.mountBar.PulsateIcon();
            Destroy(gameObject, 2.0f);
        }

        transform.position = Vector3.Slerp(startPosition, targetPosition, distCovered);
    }
}
