/*
 * Shows progress through the current tier as a fill bar with one divider between each pair of
 * levels. UpdateProgressionDisplay computes the tier's level count, positions the dividers, then
 * either sets the fill at once or animates it. The animation is a coroutine on CoroutineManager
 * that also moves a looping FX along the bar edge. The bar width is read once and reused for
 * divider spacing and FX position. The coroutine and FX are kept in fields so that a newer update,
 * KillBarAnim or OnDestroy can stop the coroutine or return the FX to its pool.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KnightEquipmentCurrentTierProgressionView : MonoBehaviour
{
    public GameObject LevelSeperatorBar;
    public ImageIgloo ProgressBar;

    int mCurrentTierLevelCount;
    float mBarMaxWith;
    List<GameObject> LevelSeperatorList = new List<GameObject>();
    bool IsFirstUpdate = true;
    PlayingFX mBarIncreaseFX;

    private Coroutine m_UpgradeBarSizeCoroutine = null;

    private void OnDestroy()
    {
        if(mBarIncreaseFX != null)
        {
            mBarIncreaseFX.AddToPool();
            mBarIncreaseFX = null;
        }
    }

    public void UpdateProgressionDisplay(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        if (IsFirstUpdate)
        {
            IsFirstUpdate = false;
            // The width is read only on the first call; later layout changes to the bar are not
            // picked up.
            mBarMaxWith = ProgressBar.rectTransform.rect.width;
        }

        mCurrentTierLevelCount = aProgressionData.CurrentTierMaxLevel - aProgressionData.CurrentTierMinLevel;
        SetupLevelDividers(aProgressionData);
        SetBarSize(aProgressionData, aQuietImmediateUpdate);
    }
    private void SetupLevelDividers(KnightEquipmentProgressionData aProgressionData)
    {
        // Example: a width of 300 and 4 levels give 75, with dividers at x 75, 150 and 225, so
        // there are always one fewer dividers than levels.
        int rDividerSize = Mathf.FloorToInt(mBarMaxWith / mCurrentTierLevelCount);
        for (int i = 1; i < mCurrentTierLevelCount; i++)
        {
            // Existing dividers are moved rather than recreated; dividers beyond the current count
            // are left as they are.
            if (i - 1 < LevelSeperatorList.Count)
            {
                LevelSeperatorList[i - 1].GetComponent<RectTransform>().anchoredPosition = new Vector2(rDividerSize * i, LevelSeperatorBar.GetComponent<RectTransform>().anchoredPosition.y);
                continue;
            }

            // Clones the template divider under the same parent, at unit scale and at the
            // template's y position.
            GameObject rNewDivider = Instantiate<GameObject>(LevelSeperatorBar);
            LevelSeperatorList.Add(rNewDivider);
            rNewDivider.transform.SetParent(LevelSeperatorBar.transform.parent);
            rNewDivider.SetActive(true);
            RectTransform rNewDividerTransform = rNewDivider.GetComponent<RectTransform>();
            rNewDividerTransform.localScale = Vector3.one;
            rNewDividerTransform.anchoredPosition = new Vector2(rDividerSize * i, LevelSeperatorBar.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    private void SetBarSize(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        // Example: min level 10, level 12 and 4 levels give a target of 0.5; with a fill of 0.25
        // the increase is 0.25, so the bar animates.
        float rRateIncreaseFromLast = (aProgressionData.Level - aProgressionData.CurrentTierMinLevel) / (float)mCurrentTierLevelCount - ProgressBar.fillAmount;
        if (rRateIncreaseFromLast > 0 && aQuietImmediateUpdate == false)
        {
            // A coroutine starts only while the view is active; when inactive, the fill stays at
            // its old value.
            if(gameObject.activeSelf == true)
            {
                if(m_UpgradeBarSizeCoroutine != null)
                {
                    // The coroutine runs on CoroutineManager, not on this object, so it must be
                    // stopped there.
                    CoroutineManager.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
                    m_UpgradeBarSizeCoroutine = null;
                }
                m_UpgradeBarSizeCoroutine = CoroutineManager.Instance.StartCoroutine(UpdateBarSize(aProgressionData));
            }
        }
        else
        {
            // Decreases, unchanged values and quiet updates snap the fill directly and cancel any
            // running animation and FX.
            KillBarAnim();
            float tLevel = aProgressionData.Level - aProgressionData.CurrentTierMinLevel;
            ProgressBar.fillAmount = tLevel / mCurrentTierLevelCount;
        }
    }

    private void KillBarAnim()
    {
        if (m_UpgradeBarSizeCoroutine != null)
        {
            CoroutineManager.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
            m_UpgradeBarSizeCoroutine = null;
        }
        if (mBarIncreaseFX != null)
        {
            mBarIncreaseFX.AddToPool();
            mBarIncreaseFX = null;
        }
    }
    private IEnumerator UpdateBarSize(KnightEquipmentProgressionData aProgressionData)
    {
        float targetTierStep = aProgressionData.Level - aProgressionData.CurrentTierMinLevel;
        float targetProgress = targetTierStep / mCurrentTierLevelCount;

        if (targetProgress != ProgressBar.fillAmount)
        {
            // Starts one level below the target, or at the current fill if that is higher, so at
            // most one level is animated. Example: target step 2 with a fill of 0.25 of 4 levels
            // animates from step 1 to 2.
            float currentTierStep = targetTierStep - 1;
            if (currentTierStep < (ProgressBar.fillAmount * mCurrentTierLevelCount))
            {
                currentTierStep = ProgressBar.fillAmount * mCurrentTierLevelCount;
            }

            if (mBarIncreaseFX == null)
            {
                mBarIncreaseFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.UI_NOTCH_UPGRADE_LOOP, Vector3.zero, Vector3.zero, 0.0f, "UISpecific");
                mBarIncreaseFX.gameObject.transform.SetParent(ProgressBar.transform);
                mBarIncreaseFX.gameObject.transform.localScale = Vector3.one;
                mBarIncreaseFX.gameObject.transform.localPosition = Vector3.zero;
            }
            while (currentTierStep < targetTierStep)
            {
                // Advances one level per second, independent of frame rate.
                currentTierStep += 1 * Time.deltaTime;
                ProgressBar.fillAmount = currentTierStep / mCurrentTierLevelCount;
                // Converts the fill to an x offset from the bar's center: with a width of 300 and
                // a fill of 0.5, x is 0.
                float fxPosX = (ProgressBar.fillAmount * mBarMaxWith) - (mBarMaxWith / 2);
                mBarIncreaseFX.gameObject.transform.localPosition = new Vector3(fxPosX, 0, 0);
                yield return null;
            }
            // Snaps exactly to the target, because the last frame's step can overshoot it.
            ProgressBar.fillAmount = targetTierStep / mCurrentTierLevelCount;
            mBarIncreaseFX.AddToPool();
            mBarIncreaseFX = null;
        }

        // Cleared when the coroutine finishes so that later calls do not try to stop a finished
        // coroutine.
        m_UpgradeBarSizeCoroutine = null;
    }
}
