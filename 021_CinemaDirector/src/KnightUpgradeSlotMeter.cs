/*
 * Drives one equipment slot's blueprint progress bar and its count-over-cost label.
 * UpdateProgressionDisplay stores the label and calls SetBarSize. SetBarSize either snaps the bar
 * to a completed or unchanged value or, when the owned-blueprint ratio differs from the
 * progression data's displayed value, starts UpdateBarSize on the shared CoroutineManager. That
 * coroutine fills the bar over time, moves a pooled effect along it, stores the new displayed
 * value and raises OnProgressBarFinished. KillBarAnim stops the coroutine and returns the effect
 * to the pool before each bar update and on destroy.
 */
using System;
using System.Collections;
using BelmeZa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KnightUpgradeSlotMeter : MonoBehaviour
{
	public GameObject LevelSeperatorBar;
	public ImageIgloo ProgressBar;
	public event Action<float> OnProgressBarFinished;

	/// <summary>
	/// Bar width, cached once on the first update and used to place the effect along the bar.
	/// </summary>
	private float mBarMaxWith;
	private PlayingFX mBarIncreaseFX;

	private Coroutine m_UpgradeBarSizeCoroutine;
	private bool IsFirstUpdate = true;
	private TextMeshProUGUI m_BlueprintLabel;

    void OnDestroy()
    {
        // The coroutine runs on CoroutineManager rather than on this object, so destroying this
        // object does not stop it; it is stopped here.
        KillBarAnim();
    }

	public void UpdateProgressionDisplay(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate, 
	                                     InventoryManager aInventoryManager, EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType,
	                                     TextMeshProUGUI aBlueprintLabel, bool aIsCompleted)
	{
		if (IsFirstUpdate)
		{
			IsFirstUpdate = false;
			mBarMaxWith = ProgressBar.rectTransform.rect.width;
		}

		m_BlueprintLabel = aBlueprintLabel;
		SetBarSize(aProgressionData, aQuietImmediateUpdate, aInventoryManager, aKnightType, aSlotType, m_BlueprintLabel, aIsCompleted);
	}

    public void ResetMeter(KnightEquipmentProgressionData aProgressionData, InventoryManager aInventoryManager)
    {
        ProgressBar.fillAmount = 0f;
        // The stored displayed value is reset as well, so the next SetBarSize animates from zero.
        aProgressionData.DisplayedBlueprintProgression = 0f;
        // The reset and finish helpers write to the label stored by an earlier
        // UpdateProgressionDisplay call.
        SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager);
    }

    public void ResetUpgradeForMeter(KnightEquipmentProgressionData aProgressionData, InventoryManager aInventoryManager)
    {
        SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager);
    }

    public void FinishUpgradeForMeter(KnightEquipmentProgressionData aProgressionData, InventoryManager aInventoryManager)
    {
        SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager, true);
    }

	private void SetBarSize(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate, 
	                        InventoryManager aInventoryManager, EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType,
	                        TextMeshProUGUI aBlueprintLabel, bool aIsCompleted)
	{
		KillBarAnim();

		// A completed slot is filled and returns before the label is touched.
		if (aIsCompleted)
		{
			ProgressBar.fillAmount = 1f;
			return;
		}

		// Owned blueprints divided by next-level cost, not clamped. With 12 owned at cost 10 the
		// ratio is 1.2, which never equals the stored value of at most 1.0. The coroutine is
		// started again but finds the bar already full and changes nothing after its delay.
		float blueprintAcquiredRatio = aInventoryManager.GetBlueprintCountForKnightEquipmentSlot(aKnightType, aSlotType) / (float)aProgressionData.NextLevelBlueprintCost;
		if (aProgressionData.DisplayedBlueprintProgression != blueprintAcquiredRatio)
		{
			// On an inactive object nothing changes, so the bar and label keep their previous
			// state.
			if (gameObject.activeSelf)
			{
				// Stop current co-routine! We don't want to start another barsize animation!
				if (m_UpgradeBarSizeCoroutine != null)
				{
					CoroutineManager.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
				    m_UpgradeBarSizeCoroutine = null;
				}
				
				// The bar starts from the last value shown, so the animation runs from the old
				// progress to the new.
				ProgressBar.fillAmount = aProgressionData.DisplayedBlueprintProgression;
				SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager);	
				m_UpgradeBarSizeCoroutine = CoroutineManager.Instance.StartCoroutine(UpdateBarSize(aProgressionData, aInventoryManager, aKnightType, aSlotType));
			}
		}
		else
		{
			KillBarAnim();
			ProgressBar.fillAmount = aProgressionData.DisplayedBlueprintProgression;
			SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager);
		}
	}

    private void SetBlueprintDisplayedNumber(KnightEquipmentProgressionData aProgressionData, InventoryManager aInventoryManager, bool aIsCompleted = false)
    {
        if (aIsCompleted)
        {
            m_BlueprintLabel.text = string.Empty;
        }
        else
        {
            int blueprintCost = aProgressionData.NextLevelBlueprintCost;
            // The number follows the bar's fill rather than the inventory count, so it counts up
            // as the bar animates. Fill 0.45 at cost 10 shows 4/10 in red, and a full bar shows
            // 10/10 in green.
            int blueprintDisplayed = Mathf.FloorToInt(ProgressBar.fillAmount * blueprintCost);

            string labelText = string.Empty;
            if (blueprintDisplayed < blueprintCost)
                labelText = "<color=" + ColorUtil.ColorToHex(Color.red) + ">" + blueprintDisplayed.ToString() + "</color>" + "<color=" + ColorUtil.ColorToHex(Color.white) + ">/" + blueprintCost + "</color>";
            else
                labelText = "<color=" + ColorUtil.ColorToHex(Color.green) + ">" + blueprintDisplayed.ToString() + "</color>" + "<color=" + ColorUtil.ColorToHex(Color.white) + ">/" + blueprintCost + "</color>";

            m_BlueprintLabel.text = labelText;
        }
    }
	
	private void KillBarAnim()
	{
		// Stop current co-routine! We don't want to start another barsize animation!
		if (m_UpgradeBarSizeCoroutine != null)
		{
			CoroutineManager.Instance.StopCoroutine(m_UpgradeBarSizeCoroutine);
			m_UpgradeBarSizeCoroutine = null;
		}
		
		// Destroy fx if there is one already playing
		if (mBarIncreaseFX != null)
		{
			mBarIncreaseFX.AddToPool();
			mBarIncreaseFX = null;
		}
	}

    private IEnumerator UpdateBarSize(KnightEquipmentProgressionData aProgressionData, InventoryManager aInventoryManager, EKnightType aKnightType, EBlueprintEquipmentSlotType aSlotType)
    {
        // The ratio is read again after the half-second pause, so inventory changes during the
        // pause are picked up.
        yield return new WaitForSeconds(0.5f);
        float blueprintAcquiredRatio = aInventoryManager.GetBlueprintCountForKnightEquipmentSlot(aKnightType, aSlotType) / (float)aProgressionData.NextLevelBlueprintCost;

        float targetProgress = Mathf.Min(1.0f, blueprintAcquiredRatio);

        if (targetProgress != ProgressBar.fillAmount)
        {
			if (mBarIncreaseFX == null)
            {
				mBarIncreaseFX = FXManager.Instance.PlayFX(EFX.UI_NOTCH_UPGRADE_LOOP, Vector3.zero, Vector3.zero, 0f, "UISpecific");
				mBarIncreaseFX.gameObject.transform.SetParent(ProgressBar.transform);
				mBarIncreaseFX.gameObject.transform.localScale = Vector3.one;
				mBarIncreaseFX.gameObject.transform.localPosition = Vector3.zero;
			}

			// Stored before the fill finishes, so a later SetBarSize compares against the target
			// even if this coroutine is stopped midway.
			aProgressionData.DisplayedBlueprintProgression = targetProgress;
			while (ProgressBar.fillAmount < targetProgress)
            {
                // Fill grows by one full bar per second of scaled time and may overshoot, which
                // the assignment after the loop corrects. A target below the current fill skips
                // the loop and is set directly.
                ProgressBar.fillAmount += Time.deltaTime;
				// Maps fill 0 to 1 onto minus half to plus half the width: width 200 at fill 0.25
				// puts the effect at x = -50.
				float fxPosX = ProgressBar.fillAmount * mBarMaxWith - mBarMaxWith / 2.0f;
				mBarIncreaseFX.gameObject.transform.localPosition = new Vector3(fxPosX, 0, 0);
                SetBlueprintDisplayedNumber(aProgressionData, aInventoryManager);
                yield return null;
            }

            ProgressBar.fillAmount = targetProgress;
			mBarIncreaseFX.AddToPool();
			mBarIncreaseFX = null;
			
			if (OnProgressBarFinished != null)
				OnProgressBarFinished(targetProgress);
		}
		
		// Clearing the handle tells the next update that no animation is running.
		m_UpgradeBarSizeCoroutine = null;
	}
}
