/*
 * Drives a fear status on a character. Init reads FearEffectData and checks for other FearEffects
 * on the object, and can end itself there. Otherwise it plays an optional FX parented to the
 * data's transform and, for a knight, turns off input and locks power buttons. The Feared
 * coroutine then keeps sending the knight toward ground points that CalculateRandomPosition picks
 * within the fear radius; a character without a KnightController ends the effect at once.
 * EffectDone undoes the input and HUD changes only for an instance whose mIsRunning was set.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

public class FearEffect : CrowdControlEffect {
	bool mIsRunning;
	float m_FearRadius;
	KnightController m_KnightController;
	PlayingFX m_FX;

	public override void Init(StatusEffectData aData) {
		base.Init(aData);
		FearEffectData fearEffectData = aData as FearEffectData;
		
		m_FearRadius = fearEffectData.m_FearRadius;

		// GetComponents includes this component, so a Length above 1 means at least one other
		// FearEffect is present. The first instance in the list whose IsRunning is false makes
		// this one end and return before any setup.
		FearEffect[] currentFearEffects = GetComponents<FearEffect>();
		if (currentFearEffects.Length > 1) {
			// see if it is being started by another fear effect, if it isn't cancel it
			for (int i = 0; i < currentFearEffects.Length; i++) {
				if (!currentFearEffects[i].IsRunning()) {
					EndEffect();
					return;
				}
			}
		}

		// Set before the FX and knight setup so that a FearEffect added later sees this one as
		// running, and so that EffectDone knows there is state to undo.
		mIsRunning = true;

		if (!RData.IsNullOrEmpty(fearEffectData.m_StatusEffectFX)) {
			m_FX = FXManager.Instance.PlayFX(fearEffectData.m_StatusEffectFX, fearEffectData.m_FxParent.position, Vector3.zero,
											  fearEffectData.m_Duration, fearEffectData.m_PoolName, fearEffectData.m_Duration - fearEffectData.m_FadeTime, false, false);
			m_FX.SetParent(fearEffectData.m_FxParent);
		}

		m_KnightController = GetComponent<KnightController>();
		if (m_KnightController != null) {
			m_KnightController.IsListeningInput = false;

			// Locks each equipped power's button by its slot index and leaves the slot holding
			// DARING_DELIVERANCE usable. EffectDone later unlocks them with a single call.
			ReadOnlyCollection<EPower> powersList = InventoryManager.Instance.GetEquippedPowers();
			for (int i = 0; i < powersList.Count; i++) {
				if( powersList[i] != EPower.DARING_DELIVERANCE )
					CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(true, i);
			}
		}

		StartCoroutine(Feared());
	}

	IEnumerator Feared() {
		if (m_KnightController != null) {
			// Loops until the coroutine is stopped. Each pass waits 0.3 s and issues one MoveTo,
			// so the knight picks a new destination about every 0.3 s plus a frame.
			while (true) {
				yield return new WaitForSeconds(0.3f);
				m_KnightController.MoveTo(CalculateRandomPosition(transform.position, m_FearRadius), true, false);
				yield return null;
			}
		} else {
			EndEffect();
		}
	}

	/// <summary>
	/// Makes up to six tries (tryNum 0 to 5). Each try picks a random direction, scales it to
	/// aRadius around aCurrentPos and casts a ray down from height 2 onto the ground layer; the
	/// first hit point is returned. If no try hits ground, the current position is returned so the
	/// knight stays put.
	/// </summary>
	Vector3 CalculateRandomPosition(Vector3 aCurrentPos, float aRadius) {
		bool calculateNewValue = true;
		Vector3 randomDir;
		int tryNum = 0;
		while (calculateNewValue) {
			if (tryNum > 5) {
				// If we cant find a good position, let the knight be scared
				calculateNewValue = false;
				return aCurrentPos;
			}

			// Int Random.Range gives -100 to 99 per axis. The y part also shortens the sideways
			// offset: (60, 80, 0) normalizes to (0.6, 0.8, 0), and with radius 5 that is (3, 4,
			// 0), so only 3 units of horizontal offset remain once y is overwritten.
			randomDir = new Vector3((UnityEngine.Random.Range(-100, 100)),
									(UnityEngine.Random.Range(-100, 100)),
									(UnityEngine.Random.Range(-100, 100)));
			randomDir.Normalize();

			Vector3 targetPos = randomDir * aRadius + aCurrentPos;
			// Make sure we calculate a vector position with enough distance above ground to spawn the raycast
			targetPos.y = 2.0f;
			Ray ray = new Ray(targetPos, Vector3.down);

			RaycastHit hit;
			// Only colliders on the terrain layer count as ground.
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND)) {
				calculateNewValue = false;

				return hit.point;
			}

			tryNum++;
		}

		return aCurrentPos;
	}

	public bool IsRunning() {
		return mIsRunning;
	}

	protected override void EffectDone() {
		if (IsRunning()) {
			if (m_FX != null) {
				m_FX.AddToPool();
			}
			StopCoroutine(Feared());

			if (m_KnightController) {
				m_KnightController.IsListeningInput = true;
			}

			// Passes no slot index, unlike the per-slot locking in Init.
			CombatManager.Instance.CombatHUD.PowerHUD.SetPowerButtonsLocked(false);
		}

		base.EffectDone();
	}
}

//---------------------------------------------------------------------------------------------
// FearEffectData
//---------------------------------------------------------------------------------------------
[System.Serializable]
public class FearEffectData : StatusEffectData {
	/// <summary>
	/// Used as the distance of each random destination from the character's current position.
	/// </summary>
	public float m_FearRadius;
	//---------------------------------------------------------------------------------------------
	public FearEffectData() {
	}
}
