/*
 * Fades the trail's material "_TintColor" alpha in three timed phases: from 0 up to 1 over
 * fadeInTime, solid white for stayTime, then down to 0 over fadeOutTime, after which Update stops
 * changing it. Start (when fadeOnStart is set) or Initialize turns it on, and Stop jumps ahead to
 * the fade-out.
 */
using UnityEngine;

public class TrailRendererFadeScript : MonoBehaviour {
    public float fadeInTime = 0.1f;
    public float stayTime = 1.0f;
    public float fadeOutTime = 0.7f;
    public bool fadeOnStart = false;

    protected TrailRenderer thisTrail;
    protected float timeElapsed = 0.0f;
    protected float timeElapsedLast = 0.0f;
    protected float percent = 0.0f;
    protected bool isActive = false;
	// Use this for initialization
	void Start () {
        thisTrail = this.GetComponent<TrailRenderer>();
        if (thisTrail == null)
        {
            Destroy(this);
        }
        // A non-positive fade-in time is raised to 0.01 so the division below cannot be by zero.
        if (fadeInTime <= 0) fadeInTime = 0.01f;
        percent = timeElapsed / fadeInTime;
        if (fadeOnStart)
        {
            thisTrail.material.SetColor("_TintColor", Color.clear);
            isActive = true;
        }
        
	}

    public void Initialize(float FadeInTime, float StayTime, float FadeOutTime)
    {
        timeElapsed = 0f;
        timeElapsedLast = 0f;
        // Values are stored as given, without the fade-in floor that Start applies.
        fadeInTime = FadeInTime;
        stayTime = StayTime;
        fadeOutTime = FadeOutTime;
        isActive = true;
    }

    public void Stop()
    {
        // Only moves time forward. If the fade-out has already started, it carries on from where
        // it is.
        if (timeElapsed < (fadeInTime + stayTime))
        {
            timeElapsed = (fadeInTime + stayTime);
        }
    }
	// Update is called once per frame
	void Update () {
        if (isActive)
        {
            timeElapsed += Time.deltaTime;
            if (timeElapsed <= fadeInTime)
            {
                // Example: fadeInTime 0.1 and timeElapsed 0.05 give alpha 0.5.
                percent = timeElapsed / fadeInTime;
                thisTrail.material.SetColor("_TintColor", new Color(1, 1, 1, percent));
            }
            else if (timeElapsed < (fadeInTime + stayTime))
            {
                thisTrail.material.SetColor("_TintColor", Color.white);
            }
            else if (timeElapsed < (fadeInTime + stayTime + fadeOutTime))
            {
                // Fade-out time is counted separately, so a jump made by Stop does not skip part
                // of the fade. Example: fadeOutTime 0.7 and 0.35 counted gives alpha 0.5.
                timeElapsedLast += Time.deltaTime;
                percent = 1 - timeElapsedLast / fadeOutTime;
                thisTrail.material.SetColor("_TintColor", new Color(1, 1, 1, percent));
            }
            else
            {
                isActive = false;
            }

        }
	}
}
