/*
 * Runs a flash-and-fade effect on an object's material. Start swaps the shader to a solid-colour
 * additive one. PlayAnimation then ramps "_Alpha" up, holds, and ramps "_Blend" down. SetToFinish
 * jumps both properties straight to their end values. Each call is first passed on to the child
 * scripts, so a whole hierarchy starts together. While the town manager object is inactive, the
 * request is only flagged and is replayed from OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgradeBuildingScript : MonoBehaviour {

    Material mat;
    bool initialized = false;

    public GameObject starPS;

    bool playAnimLater = false;
    bool setToFinishLater = false;

    public UpgradeBuildingScript[] child;

    public float fadeInLength = 1.0f;
    public float pauseWhite = 0.3f; // Just for the effect 
    public float fadeToNormLength = 1.0f;
    public int fadeSteps = 10; // The more steps, the more calculation, the smoother,

    void Start()
    {
        if (initialized)
            return;

        mat = gameObject.renderer.material;
        // Loads the shader from Resources by path; the shader must exist under a Resources folder
        // at this path.
        mat.shader = (Shader)Resources.Load("LWFShaders/AddSolidColorShader");
    }

    void OnEnable()
    {
        mat = gameObject.renderer.material;
        mat.shader = mat.shader;

        // Replays a PlayAnimation or SetToFinish that arrived while the town manager was inactive;
        // each flag is cleared before the call so it runs once.
        if (playAnimLater)
        {
            playAnimLater = false;
            PlayAnimation();
        }

        if (setToFinishLater)
        {
            setToFinishLater = false;
            SetToFinish();
        }
    }

    public void SetToFinish()
    {
        for (int i = 0; i < child.Length; i++)
        {
            child[i].SetToFinish();
        }

        // Reading renderer.material can hand back a different instance than the cached one;
        // rerunning Start re-caches it and reapplies the shader before the properties are set.
        if (mat == null)
            Start();
        else
        {
            Material currentMat = gameObject.renderer.material;
            if (currentMat != mat)
            {
                initialized = false;
                Start();
            }
        }


        if (TownManager.instance.gameObject.activeSelf)
            StartCoroutine(SetToFinishEnum());
        else
            setToFinishLater = true;
    }

    IEnumerator SetToFinishEnum()
    {
        yield return new WaitForSeconds(0.1f);  //Wait for TownManager to activate self.

        // End state of the animation: fully faded in (_Alpha 1) and fully blended back to normal
        // (_Blend 0).
        mat.SetFloat("_Alpha", 1.0f);
        mat.SetFloat("_Blend", 0.0f);
    }

    public void PlayAnimation()
    {
        for (int i = 0; i < child.Length; i++)
        {
            child[i].PlayAnimation();
        }

        if (mat == null)
            Start();
        else
        {
            Material currentMat = gameObject.renderer.material;
            if (currentMat != mat)
            {
                initialized = false;
                Start();
            }
        }

        if (TownManager.instance.gameObject.activeSelf)
            StartCoroutine(PlayAnimationEnum());
        else
            playAnimLater = true;
    }


	IEnumerator PlayAnimationEnum() {

        // With fadeSteps 10, _Alpha takes 0, 1/9, 2/9 … 1, waiting fadeInLength/10 between steps;
        // fadeSteps must be above 1 so the divisor fadeSteps - 1 is not zero.
        for (int i = 0; i < fadeSteps; i++)
        {
            mat.SetFloat("_Alpha", 1.0f * (i / (fadeSteps - 1.0f)));
            yield return new WaitForSeconds(fadeInLength / fadeSteps);
        }

        yield return new WaitForSeconds(pauseWhite);

        for (int i = 0; i < fadeSteps; i++)
        {
            // Mirrors the fade-in: _Blend falls from 1 to 0 in fadeSteps steps over
            // fadeToNormLength, after the pauseWhite hold.
            mat.SetFloat("_Blend", 1.0f - 1.0f * (i / (fadeSteps - 1.0f)));
            yield return new WaitForSeconds(fadeToNormLength / fadeSteps);
        }

	}

}
