/*
 * Runs the bull's behaviour phase. InitialisePhase prepares the typed data, two tracking lists and
 * one shared HitData. ActivateEffects then starts a looping sound, an AOE effect on the caster's
 * root bone and the AOELoop coroutine. AOELoop polls for enemies in range each frame and fires a
 * screen-edge projectile at each one. Every projectile reports back through OnMoveCompleted, which
 * applies the hit and drops the enemy and the projectile from the lists. m_RemainingTime, counted
 * down by ComboPowerBehavior, paces both the launch window and the sound fade, and ManagePhaseDone
 * stops the loop, detaches the in-flight projectiles' callbacks and stops the sound.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BullBehavior : ComboPowerBehavior
{
    //******************************************************
    // Constant

    private const float TURN_AROUND_ROTATION = 180f;
    private const float SCREEN_LEFT = 0f;
    private const float SCREEN_RIGHT = 1f;

	//******************************************************
	// Members

	private BullBehaviorData m_TypedData;
	/// <summary>
	/// Enemies with a projectile currently aimed at them: added on launch in AOELoop, removed in
	/// OnMoveCompleted, and passed to each range query.
	/// </summary>
	private List<CharacterController> m_EnemyList;
	/// <summary>
	/// Projectiles still in flight, kept so ManagePhaseDone can unsubscribe them.
	/// </summary>
	private List<BullBehaviorProjectile> m_ProjectileList;
	private Coroutine m_AOELoop;
	private HitData m_HitData;
	/// <summary>
	/// Set back to null by the completion callback, so later Stop calls are skipped once the sound
	/// has finished by itself.
	/// </summary>
	private AudioObject m_LoopSfx;

	//******************************************************
	// Public method

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		// InitialisePhase must run before ActivateEffects, because the fields set here are read
		// there and in every projectile callback.
		m_TypedData = aPhaseData as BullBehaviorData;
		m_EnemyList = new List<CharacterController>();
		m_ProjectileList = new List<BullBehaviorProjectile>();
		// Built once and reused for every hit, so each projectile deals the same flat damage and
		// attack-power share and always counts as critical.
		m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement)
		{
			AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
			PowerColor = m_PowerData.PowerColor,
			IsCrit = true
		};
	}

	public override void ActivateEffects()
	{
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1, 0);
        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
               m_LoopSfx = null;
                return;
            });
        }

		SetAOEFx(m_Caster.KnightVisualRef.RootBone);
		m_AOELoop = StartCoroutine("AOELoop");
    }


    //******************************************************
    // Private method

    private IEnumerator AOELoop()
	{
        // Stays false if no range query ever returned an enemy, which selects the fallback volley
        // after the loop.
        bool isEnemyFound = false;
        bool isLoopFadeOut = false;

        // Launching stops once remaining time drops to flight time plus offset (0.5 + 0.25 = 0.75
        // s by default), leaving the last projectile time to land before the phase ends.
        do
		{
			// Get enemies within AOE
			List<CharacterController> l_EnemyArray = CombatEnemyUtil.GetCharactersInRange(m_Caster.Position, m_TypedData.m_AOERange, (int)LayerMaskConstants.ENEMY, m_EnemyList);

			// Flag if we have enemies
			if(isEnemyFound == false && l_EnemyArray.Count > 0)
			{
				isEnemyFound = true;
			}

			// For each enemy, launch a projectile
			int l_Length = l_EnemyArray.Count;
			for (int i = 0; i < l_Length; i++)
			{
				m_EnemyList.Add(l_EnemyArray[i]);
				// The flag is true when the enemy is right of the caster, which spawns the
				// launcher at the left screen edge; e.g. enemy x 8 and caster x 3 give 5 > 0, so
				// left.
				ProjectileAttack(l_EnemyArray[i], l_EnemyArray[i].Position.x - m_Caster.Position.x > 0);
            }

            // The fade starts only once; with the defaults (1 s fade, loop exit at 0.75 s left) it
            // triggers while launches are still running.
            if (m_RemainingTime <= m_TypedData.m_LoopSfxFadeOut && !isLoopFadeOut)
            {
                isLoopFadeOut = true;
                if (m_LoopSfx != null)
                {
                    m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
                }
            }

            yield return new WaitForEndOfFrame();
		}
		while (m_RemainingTime > (m_TypedData.m_ProjectileFxDuration + m_TypedData.m_ProjectileFxOffset));

		// If no enemies
		if (isEnemyFound == false)
		{
			// If no enemy was seen during the whole window, m_ProjectileCountNoEnemy projectiles
			// (10 by default) are aimed at the caster from a random side; OnMoveCompleted only
			// damages targets that are neither knight nor ally.
			for (int i = 0; i < m_TypedData.m_ProjectileCountNoEnemy; i++)
			{
				ProjectileAttack(m_Caster, Random.value <= .5f);
			}
		}
	}

	private void SetAOEFx(Transform a_Parent)
	{
		// The effect lasts the whole behaviour duration and is parented to the bone so it follows
		// the caster.
		PlayingFX l_AOE = PlayComboFX(m_TypedData.m_AOEFx, a_Parent.position, Vector3.zero, m_TypedData.m_Duration, m_TypedData.m_Duration - m_TypedData.m_AOEFxFade);
		l_AOE.transform.SetParent(a_Parent);
	}

	private void ProjectileAttack(CharacterController a_Target, bool a_IsLeft)
	{
		// Instantiate FX
		Vector3 l_Position = CombatEnemyUtil.GetWorldPositionByRatio(GetHudCamera(), new Vector2(a_IsLeft ? SCREEN_LEFT : SCREEN_RIGHT, Random.Range(m_TypedData.m_ProjectileMinYRatio, (1 - m_TypedData.m_ProjectileMinYRatio))), 100f);
		// The launcher lives for flight time plus offset, 0.75 s by default, while Move below
		// takes 0.5 s.
		PlayingFX l_Launcher = PlayComboFX(m_TypedData.m_ProjectileFx, l_Position, Vector3.zero, m_TypedData.m_ProjectileFxDuration + m_TypedData.m_ProjectileFxOffset, -1f);
		Transform l_ChildFX = l_Launcher.GetComponent<FXReference>().ChildFx.transform;

		// Set prefab child according to screen
		GameObject l_LeftChild = l_Launcher.GetComponent<FXReference>().GetSpecificChild(0);
		GameObject l_RightChild = l_Launcher.GetComponent<FXReference>().GetSpecificChild(1);
		// Left-edge launchers turn 180 degrees about Y and show child 0; right-edge ones keep 0
		// degrees and show child 1.
		float l_Rotation = a_IsLeft ? TURN_AROUND_ROTATION : 0f;
		l_LeftChild.SetActive(a_IsLeft ? true : false);
		l_RightChild.SetActive(a_IsLeft ? false : true);
		l_ChildFX.eulerAngles = new Vector3(0f, l_Rotation, 0f);

		// Get launcher to launch
		BullBehaviorProjectile l_Projectile = l_Launcher.GetComponent<BullBehaviorProjectile>();
		// StartCoroutine runs MoveUpdate up to its first yield at once, so with a zero duration
		// the callback would fire inside Move; subscribing first keeps it from being missed.
		l_Projectile.OnMoveCompleted += OnMoveCompleted;
		l_Projectile.Move(a_Target, m_TypedData.m_ProjectileFxDuration);

		// Store object
		m_ProjectileList.Add(l_Projectile);
	}

	private Camera GetHudCamera()
	{
		// Uses the first camera of the mech combat HUD when one exists, otherwise the first camera
		// of the screen registered for EScreen.MechMissionTryRoom.
		return MonoSingleton<CombatManager>.Instance.MechCombatHUD ? MonoSingleton<CombatManager>.Instance.MechCombatHUD.m_ScreenCameras[0] : ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MechMissionTryRoom].m_Screen).m_ScreenCameras[0];
	}

	private void OnMoveCompleted(BullBehaviorProjectile a_Projectile, CharacterController a_Target)
	{
		// Instantiate FX
		PlayingFX l_ImpactFx = PlayComboFX(m_TypedData.m_ImpactFx, a_Projectile.transform.position, Vector3.zero, m_TypedData.m_ImpactFxDuration, -1f);

		// Play sfx
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_HitSfx, 1f, 0f);

		// Set color
		FXStartColor l_FXColor = l_ImpactFx.GetComponentInChildren<FXStartColor>();
		l_FXColor.SetColor(m_TypedData.m_ImpactColor);

		// Remove projectile
		a_Projectile.OnMoveCompleted -= OnMoveCompleted;

		// Do damage if not ally
		if (!a_Target.IsKnight() && !a_Target.IsAlly())
		{
			a_Target.ReceiveHit(m_HitData);
		}

		// Remove enemy if needed
		m_EnemyList.Remove(a_Target);
		m_ProjectileList.Remove(a_Projectile);
	}

	//******************************************************
	// Clean destroyed objects

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Projectile launchers
		if(m_AOELoop != null)
		{
			// Stopping the coroutine here also skips the no-enemy volley if the phase ends before
			// the launch window closes.
			StopCoroutine(m_AOELoop);
			m_AOELoop = null;
		}

		// Enemy projectiles
		if(m_ProjectileList.Count > 0)
		{
			// This only unsubscribes; projectiles already launched keep moving but no longer
			// report to this phase.
			for (int i = m_ProjectileList.Count, j = 0; j < i; j++)
			{
				m_ProjectileList[j].OnMoveCompleted -= OnMoveCompleted;
			}
		}

        if(m_LoopSfx != null)
        {
            // Stops at once, unlike the timed fade in AOELoop.
            m_LoopSfx.Stop();
            m_LoopSfx = null;
        }
    }
}
