/*
 * Shows a clamped value as an image fill amount and optional text, either set at once or advanced
 * by Update toward a target, and calls finishedCallback one frame after the value is raised to the
 * maximum.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class ProgressBar : MonoBehaviour {
    [SerializeField] private Image fillImage;
    [SerializeField] private Text progressText;
    public float minValue = 0;
    public float maxValue = 1;
    public ProgressType progressType = ProgressType.Speed;
    public Action finishedCallback = null;

    private float currValue = 0f;
    private float progressRate = 0f;
    // for progress_per_delta
    private float progressSpeed = 30f;
    // for progress_per_step
    private float progressStep = 0.05f;

    private void Awake() {
        CurrValue = currValue;
    }

    public float CurrValue {
        get { return currValue; }
        set { 
			// Fires only on an upward move that reaches maxValue, so setting the maximum again
			// while already there does not trigger it twice.
			if(currValue < value && value >= maxValue) {
                StartCoroutine(InvokeFinished());
            }

            currValue = Mathf.Clamp(value, minValue, maxValue);
            
            fillImage.fillAmount = progress;

            if(progressText != null) {
                progressText.text = StringUtil.ProgressString(progress);
            }
        }
    }

    public float progress {
        get { return (currValue - minValue) / (maxValue - minValue); }
    }

    void Update() {
        // Only moves upward: a target below the current value is left alone. In Speed mode the
        // value rises 30 units per second, whatever the min to max range is.
        if(CurrValue < progressRate) {
            // Step adds 0.05 per frame, so 0 to 1 takes 20 frames.
            var delta = (progressType == ProgressType.Speed) ? (progressSpeed * Time.deltaTime) : progressStep;
            CurrValue = Mathf.Min(CurrValue + delta, progressRate);
        }
    }

    public void SetValueTween(float per) {
        progressRate = per;
    }

    public void SetValueImmedia(float per) {
        progressRate = per;
        CurrValue = per;
    }
    
    private IEnumerator InvokeFinished() {
        yield return null;
        if (finishedCallback != null) finishedCallback();
    }
}
