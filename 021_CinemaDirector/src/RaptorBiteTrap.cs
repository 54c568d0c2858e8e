// System
using System.Collections;
using System.Collections.Generic;
// Unity 
using UnityEngine;
using BelmeZa;

/// <summary>
/// The goal is to have the following feel:
/// - Anytime an enemy enters the trap, it gets hurt and the trap closes
/// - You have only one shot (Do Raptors get tired eating toys and need time to digest?)
/// </summary>
public class RaptorBiteTrap : UnityBehaviour
{
    public GameObject m_RaptorMesh;

    public bool m_AlreadyAttacked = false;

    Animation m_Animation;
    const int TRAP_CLOSE_CLIP_IDX = 1;
    RaptorBiteData m_RaptorBiteData;
    CharacterController m_Caster;
    GenericPowerData m_PowerData;
    private List<AnimationState> m_AnimStates = new List<AnimationState>();

	// Use this for initialization
	void Start ()
    {
        m_AlreadyAttacked = false;

        m_RaptorBiteData = PowerUtil.GetPowerData(EPower.RAPTOR_BITE).SpecificData as RaptorBiteData;
		m_Animation = GetComponentInChildren<Animation>();
		foreach (AnimationState state in m_Animation)
		{
			m_AnimStates.Add(state);			
		}
	}

    public void Init(CharacterController aCaster, GenericPowerData aPowerData)
    {
        m_Caster = aCaster;
        m_PowerData = aPowerData;
    }

    public void Kill()
    {
        // Reset so the pooled trap can bite again when reused.
        m_AlreadyAttacked = false;
        StopAllCoroutines();

        PlayingFX particleFX = GetComponent<PlayingFX>();
        if (particleFX != null)
        {
            particleFX.FadeAndAddToPool(1f);
            particleFX = null;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Only colliders on layer 16 (mask 65536) trigger the bite; any other layer is ignored.
        if (m_AlreadyAttacked || ((1 << col.gameObject.layer & (int)LayerMaskConstants.ENEMY) == 0)) { return; }

        // Play Sound when skull is hurting enemy
        MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_Hit");

        // Play "Bite!" animation.
        m_Animation.Play(m_AnimStates[TRAP_CLOSE_CLIP_IDX].name);

        // Play snapping FX Close to enemy
        StartCoroutine(PlaySnapAnim(col));

        HitData hitData = new HitData(m_RaptorBiteData.m_FlatBaseDamage, m_Caster, m_PowerData.m_PowerElement);
        hitData.AttackPowerPercent = m_RaptorBiteData.m_AttackPowerPercent;
        hitData.PowerColor = m_PowerData.PowerColor;

        // Damages every living foe within 1 unit of the one that entered, not only that foe.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(col.transform.position, 1, null, (int)LayerMaskConstants.ENEMY);
        for (int i = 0; i < enemies.Count; i++)
        {
            CharacterController enemy = enemies[i];
            if (enemy != null && (!enemy.IsDead()))
            {
                // Set only when a living foe is hit, so a dead foe entering leaves the trap armed.
                m_AlreadyAttacked = true;
                enemy.ReceiveHit(hitData);
            }
        }
    }

    System.Collections.IEnumerator PlaySnapAnim(Collider col)
    {
        yield return new WaitForSeconds(0.2f);
        FXManager.Instance.PlayFX(m_RaptorBiteData.m_SnapFX, col.transform.position, Vector3.zero, 1, "Power");

        yield return new WaitForSeconds(1f);
        // Killed 1.2 seconds after the bite, which lets RaptorBite count it as spent.
        Kill();
    }

    public void ShowRaptor(bool aShow)
    {
        m_RaptorMesh.SetActive(aShow);
    }
}
