/*
 * Teleports mechs that enter this trigger to a linked destination. Damage-over-time is set to 0,
 * so the zone only moves mechs. After a half-second wait, the mech loses input, is
 * crowd-controlled and dissolves out. After DISSOLVE_TIME it is moved to m_TeleportDestination,
 * which ignores that mech for INACTIVITY_TIME so it is not sent straight back. The mech then
 * dissolves in with input restored.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForbiddenGPIMagic : ForbiddenGPI 
{
	private const float INACTIVITY_TIME = 2f;
	private const float DISSOLVE_TIME = 1f;

	/// <summary>
	/// 32768 is 1 &lt;&lt; 15, so only colliders on layer 15 pass the check in OnTriggerEnter.
	/// </summary>
	private const int MECH_BODY_LAYER_MASK = 32768;

	public ForbiddenGPIMagic m_TeleportDestination;

	private List<CharacterController> m_IgnoredCharacters = new List<CharacterController>();

	private const string TELEPORT_ID = "TeleportCC";

	public override void InitForbiddenGPI()
	{
		base.InitForbiddenGPI();

		this.m_GenericGPIDamageOverTimeData.m_DamagePercent = 0f;
	}

	private void OnTriggerEnter(Collider aGameObject)
	{
		if ((1 << aGameObject.gameObject.layer & MECH_BODY_LAYER_MASK) != 0)
		{
			MechController mech = aGameObject.gameObject.GetComponent<MechController>();

			if (mech)
			{
				// Mechs that are KO or being resurrected are not teleported.
				bool isResuscitated = mech.CompareState(KNIGHT_STATE.RESURECT) || mech.CompareState(KNIGHT_STATE.KO);

				if (mech && !isResuscitated && !this.m_IgnoredCharacters.Contains(mech))
				{
					StartCoroutine(this.TeleportCoroutine(mech));
				}
			}
		}	
	}

	private IEnumerator TeleportCoroutine(MechController aMech)
	{
		yield return new WaitForSeconds(0.5f);

		AddTeleportStatusEffects(aMech);

		aMech.MechVisualReference.DissolveOut(DISSOLVE_TIME);
		MonoSingleton<FXManager>.Instance.PlayFX(this.TypedData.m_FastTravelDown, aMech.transform.position, new Vector3(0, 0, 0), 2f);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("MagicGPIDisappear_SFX");

		yield return new WaitForSeconds(DISSOLVE_TIME);

		// The destination is told to ignore the mech before the move, so its own trigger does not
		// start a return trip when the mech arrives.
		m_TeleportDestination.SetInactive(aMech);
		aMech.transform.position = m_TeleportDestination.transform.position;
		aMech.IsListeningInput = true;

		aMech.MechVisualReference.DissolveIn(DISSOLVE_TIME);
		MonoSingleton<FXManager>.Instance.PlayFX(this.TypedData.m_FastTravelUp, aMech.transform.position, new Vector3(0, 0, 0), 2f);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("MagicGPIAppear_SFX");
	}

	private void AddTeleportStatusEffects(MechController aMech)
	{
		aMech.IsListeningInput = false;

		// Forces idle behaviour at maximum priority; the 2 passed in covers the dissolve and the
		// move.
		aMech.GetCrowdControlled(new CrowdControlledInfo(TELEPORT_ID, typeof(IdleForcedBehavior), ECrowdControlPriority.MAX, EPowerColor.NONE, new object[] { 2f }));
	}

	public void SetInactive(MechController aCharacterController)
	{
		// A list allows duplicates, and each delayed Remove takes out only one entry, so repeated
		// calls stay balanced.
		this.m_IgnoredCharacters.Add(aCharacterController);
		StartCoroutine(this.RemoveCharacterDelayed(aCharacterController, INACTIVITY_TIME));
	}

	private IEnumerator RemoveCharacterDelayed(MechController aChar, float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		this.m_IgnoredCharacters.Remove(aChar);
	}

	private ForbiddenGPIMagicData TypedData
	{
		get { return this.Data as ForbiddenGPIMagicData; }
	}

}
