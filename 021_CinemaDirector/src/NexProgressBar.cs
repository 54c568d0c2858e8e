/*
 * Animates a UI meter made of a front image fill, a background image fill and an optional FX
 * slider toward a target fraction. SetProgressBar either snaps all three at once or hands the
 * target to PlayProgressBarAnim. PlayProgressBarAnim orders the background and front animations by
 * the EProgressAnim value and then calls the OnPlayProgressBarAnimDone hook. Each animation reads
 * the element's current value as its start, interpolates linearly each frame over its duration and
 * ends exactly on the target. All coroutines run on this component, so deactivating its object
 * stops them part way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar with a front fill, a background fill that trails or leads it, and an optional FX slider;
/// values are fractions (0..1) animated over the adjust durations.
/// </summary>
public class NexProgressBar : MonoBehaviour
{
    protected const string PROGRESSBAR_GREEN_SPRITENAME = "UiMeterGreen_Ui";
    protected const string PROGRESSBAR_ORANGE_SPRITENAME = "UiMeterYellow_Ui";
    protected const string PROGRESSBAR_RED_SPRITENAME = "UiMeterRed_Ui";
    protected const string FXMETER_GREEN_SPRITENAME = "UiLineFxGreen_Ui";
    protected const string FXMETER_ORANGE_SPRITENAME = "UiLineFxOrange_Ui";
    protected const string FXMETER_RED_SPRITENAME = "UiLineFxRed_Ui";

    public ImageIgloo MeterFrontground;
    public ImageIgloo MeterBackground;
    public ImageIgloo MeterFX;
    public Slider MeterFXSlider;
    public float AdjustFrontGroundDuration = 0.5f;
    public float AdjustBackgroundDuration = 0.5f;

    /// <summary>
    /// Runs until the bar shows aValue; NoAnim sets it at once.
    /// </summary>
    public IEnumerator SetProgressBar(float aValue, EProgressAnim aAnimType = EProgressAnim.BackgroundFirst)
    {
        if (aAnimType == EProgressAnim.NoAnim)
        {
            SetProgressBarInstant(aValue);
            yield break;
        }
        // Waiting on the nested coroutine lets a caller yield on SetProgressBar and resume only
        // after the chosen sequence and the done hook have run.
        yield return StartCoroutine(PlayProgressBarAnim(aValue, aAnimType));
    }

    /// <summary>
    /// Each flag lets a caller skip one element, and an unassigned element is skipped as well.
    /// </summary>
    public void SetProgressBarInstant(float aValue, bool aSetFrontground = true, bool aSetBackground = true, bool aSetFX = true)
    {
        if (aSetFrontground && MeterFrontground != null)
        {
            MeterFrontground.fillAmount = aValue;
        }
        if (aSetBackground && MeterBackground != null)
        {
            MeterBackground.fillAmount = aValue;
        }
        if (aSetFX && MeterFXSlider != null)
        {
            MeterFXSlider.value = aValue;
        }
    }

    protected virtual IEnumerator PlayProgressBarAnim(float aValue, EProgressAnim aAnimType)
    {
        // Any other value, such as NoAnim passed straight to this method, changes nothing and only
        // calls the done hook.
        switch (aAnimType)
        {
            case EProgressAnim.BackgroundFirst:
                yield return StartCoroutine(BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
                yield return StartCoroutine(FrontgroundMeterAnim(aValue, AdjustFrontGroundDuration));
                break;
            case EProgressAnim.FrontgroundFirst:
                yield return StartCoroutine(FrontgroundMeterAnim(aValue, AdjustFrontGroundDuration));
                yield return StartCoroutine(BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
                break;
            case EProgressAnim.SameTime:
                // The background animation is started without being awaited, so both run together
                // and the sequence ends when the front one ends. If the background duration is
                // longer, the background keeps moving after the done hook.
                StartCoroutine(BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
                yield return StartCoroutine(FrontgroundMeterAnim(aValue, AdjustFrontGroundDuration));
                break;
            case EProgressAnim.BackgroundOnly:
                yield return StartCoroutine(BackgroundMeterAnim(aValue, AdjustBackgroundDuration));
                break;
            case EProgressAnim.ForegroundOnly:
                yield return StartCoroutine(FrontgroundMeterAnim(aValue, AdjustFrontGroundDuration));
                break;
        }
        OnPlayProgressBarAnimDone();
    }

    protected virtual IEnumerator FrontgroundMeterAnim(float aValue, float aFrontGroundDuration)
    {
        if (MeterFXSlider != null)
        {
            // The FX slider follows the front fill over the same duration but is not awaited. This
            // is the only place the slider animates, so BackgroundOnly leaves it where it was.
            StartCoroutine(MeterFXAnim(aValue, MeterFXSlider, aFrontGroundDuration));
        }
        yield return StartCoroutine(MeterAnim(aValue, MeterFrontground, aFrontGroundDuration));
    }

    protected virtual IEnumerator BackgroundMeterAnim(float aValue, float aBackgroundDuration)
    {
        yield return StartCoroutine(MeterAnim(aValue, MeterBackground, aBackgroundDuration));
    }

    protected virtual void OnPlayProgressBarAnimDone()
    {
    }

    /// <summary>
    /// Example: from 0.2 to 0.8 over 0.5 s, the fill is 0.5 at 0.25 s. A duration of zero or less
    /// skips the loop and sets the target at once. The start is read when the coroutine begins, so
    /// in BackgroundFirst the front starts from wherever it stood, not from the background's old
    /// value.
    /// </summary>
    protected IEnumerator MeterAnim(float aValue, ImageIgloo aMeter, float aDuration)
    {
        if (aMeter == null)
        {
            yield break;
        }
        float vStart = aMeter.fillAmount;
        for (float vTime = 0f; vTime < aDuration; vTime += Time.deltaTime)
        {
            aMeter.fillAmount = Mathf.Lerp(vStart, aValue, vTime / aDuration);
            yield return null;
        }
        // The loop ends before the fraction reaches 1, so this final write makes the end value
        // exact.
        aMeter.fillAmount = aValue;
    }

    /// <summary>
    /// Uses the same interpolation as MeterAnim but on a Slider. It has no null check, and its only
    /// caller checks the slider first.
    /// </summary>
    protected IEnumerator MeterFXAnim(float aValue, Slider aSlider, float aDuration)
    {
        float vStart = aSlider.value;
        for (float vTime = 0f; vTime < aDuration; vTime += Time.deltaTime)
        {
            aSlider.value = Mathf.Lerp(vStart, aValue, vTime / aDuration);
            yield return null;
        }
        aSlider.value = aValue;
    }
}
