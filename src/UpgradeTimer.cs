/*
 * Shows a countdown and progress bar for one upgrade. StartTimer stores the end time and total
 * length, then a coroutine refreshes the text and bar once a second until the end passes and the
 * object hides itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class UpgradeTimer : MonoBehaviour
{

    public GameObject timerOustide;
    public GameObject timerInside;
    public SpriteText timerText;

    private DateTime endTime;
    private float totalTime;
    private bool isUpgrading;

    private void Start()
    {
    }

    //totalTime in minutes
    public void StartTimer(float totalTime, DateTime endTime)
    {
        // An end time already in the past hides the timer and starts nothing.
        if (endTime < GameModel.instance.GetCurrentTime())
        {
            gameObject.SetActive(false);
            isUpgrading = false;
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        this.totalTime = totalTime;
        this.endTime = endTime;
        isUpgrading = true;

        // A coroutine can only be started on an active object, hence this check.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(RunUpgradeTimer());
        }
    }

    IEnumerator RunUpgradeTimer()
    {
        while (isUpgrading)
        {
            UpdateTimer();
            yield return new WaitForSeconds(1f);
        }
    }

    public void UpdateTimer()
    {
        if (gameObject.activeInHierarchy)
        {
            if (endTime > GameModel.instance.GetCurrentTime())
            {
                TimeSpan iTimeSpan = endTime - GameModel.instance.GetCurrentTime();
                timerText.Text = GHTool.ShowTimeSpan(iTimeSpan);
                // Computes the fraction elapsed from the total in minutes; for example, a total of
                // 60 with 15 minutes left gives 0.75.
                float iPercent = (totalTime - (float)iTimeSpan.TotalMinutes) / totalTime;
                SetSlider(iPercent);
            }
            else
            {
                gameObject.SetActive(false);
                isUpgrading = false;
            }
        }
    }

    /// <summary>
    /// set iPercent from 0 to 1
    /// </summary>
    /// <param name="iPercent"></param>
    private void SetSlider(float iPercent)
    {
        // NaN becomes 0, and the value is then clamped to 0.05..1, so a sliver of bar always
        // shows.
        if(float.IsNaN(iPercent))
        {
            iPercent = 0;
        }

        float percentSlider = 1;
        float actualPercent = percentSlider * iPercent;

        float MIN_PERCENT = 0.05f;
        if (actualPercent < MIN_PERCENT)
        {
            actualPercent = MIN_PERCENT;
        }

        if (actualPercent > percentSlider)
        {
            actualPercent = percentSlider;
        }
        timerInside.transform.localScale = new Vector3(actualPercent, 1, 1);
    }
}
