/*
 * Scrolls a cloud sprite leftward in a loop, and each pass places it back ahead of the camera at a
 * new random height.
 */
using UnityEngine;
using System.Collections;

public class PirateBayCloudScript : MonoBehaviour
{
	private Vector3 localOrigin;
    public float delayStart;
    public float distance = 80f;
    public float duration = 10f;
    public float rangeY = 5f;
    // Use this for initialization
    void Start ()
    {
        Vector3 ben = transform.position;
        // x becomes the camera's offset from the parent plus half the travel distance, so with
        // distance 80 the cloud starts 40 units ahead.
        ben.x = (Camera.main.transform.position.x - transform.parent.position.x) + (distance / 2f);
        transform.position = ben;
        localOrigin = transform.localPosition;
        Vector3 temp1 = localOrigin;
        temp1.y += Random.Range(-rangeY, rangeY);
        transform.localPosition = temp1;
        StartCoroutine(MoveImage());
    }

    public IEnumerator MoveImage()
    {
        yield return new WaitForSeconds(delayStart);
        Vector3 moveVec = new Vector3(-distance, 0f, 0f);
        while(true)
        {
            GHTool.MoveBy (gameObject, moveVec, duration);
            yield return new WaitForSeconds(duration + 0.1f);
            // The extra 0.1 s lets the move finish before the reset. y is re-rolled from
            // localOrigin, so the offsets never accumulate.
            Vector3 newStart = localOrigin;
            newStart.x = (Camera.main.transform.position.x - transform.parent.position.x) + (distance / 2f);
            newStart.y += Random.Range(-rangeY, rangeY);
            transform.localPosition = newStart;
        }
    }
}
