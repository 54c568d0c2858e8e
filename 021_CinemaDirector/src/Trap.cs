/*
 * Trap that reacts to colliders on the enemy layer. It plays its closing animation and a hit
 * sound, and flashes a light for 1.2 seconds. It also deals blue ZapZap damage, and if the target
 * survives it adds an electric gate, paralyzes the target and plays a hit effect. Start must run
 * before any trigger, because it fills the animation list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using ObreVik;

public class Trap : MonoBehaviour
{
    #region Public Fields
    public GameObject m_TrapSpawnHolder;

    public GameObject m_Snap_Light;
    #endregion

    #region Private Fields
    private Animation m_Animation;
    private float m_Diameter;

    private List<AnimationState> m_AnimStates = new List<AnimationState>(); 

    private const int TRAP_CLOSE_CLIP_IDX = 1;

    /// <summary>
    /// Read once when the trap is created. The as cast yields null if the power's specific data is
    /// not ZapZapData.
    /// </summary>
    private ZapZapData m_ZapZapData = PowerUtil.GetPowerData(EPower.ZAP_ZAP).SpecificData as ZapZapData;
    #endregion

    #region Methods
    void Start()
    {
        m_Animation = GetComponent<Animation>();
        // The states are kept in the order the Animation component enumerates them;
        // TRAP_CLOSE_CLIP_IDX indexes this list.
        foreach (AnimationState pAnimState in m_Animation)
        {
          m_AnimStates.Add(pAnimState);
        }
    }

    /// <summary>
    /// Unity detection for triggering
    /// </summary>
    /// <param name="aCol"></param>
    void OnTriggerEnter(Collider aCol)
    {

        // Shift binds tighter than &. For example, layer 9 gives 512, so this passes only if the
        // enemy mask has bit 9 set.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Hit_SFX");
            m_Animation.Play(m_AnimStates[TRAP_CLOSE_CLIP_IDX].name);
            m_Snap_Light.SetActive(true);

            HitableObject pHitObj = aCol.gameObject.GetComponent<HitableObject>();
            // Damage uses base 0 with the ZapZap attack percent, both in blue.
            HitData hitData = new HitData(PowerUtil.GetDamage(0, m_ZapZapData.m_ZapZap_AttackPowerPercent, EPowerColor.BLUE)) { PowerColor = EPowerColor.BLUE };

            if (pHitObj != null)
            {
                pHitObj.ReceiveHit(hitData);
                // The gate, the freeze and the hit effect are applied only to targets that survive
                // this hit.
                if (pHitObj.IsDead() == false)
                {
                    AddElectricGate(aCol);

                    ApplyFreeze(pHitObj.gameObject.GetComponent<CharacterController>());

                    MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_Hit, aCol.transform.position,
                                                                         Vector3.zero, m_ZapZapData.m_ParalyzedDuration, "Power", -1f, false);
                }
            }
            // The light is reset for any enemy-layer collider, even one without a HitableObject.
            // With overlapping triggers, the earliest coroutine switches the light off.
            StartCoroutine(DisableSnapLight());
        }
    }

    private IEnumerator DisableSnapLight()
    {
        yield return new WaitForSeconds(1.2f);
        m_Snap_Light.SetActive(false);
    }

    private void ApplyFreeze(CharacterController aEnemy)
    {
        // The duration comes from the paralyzed duration scaled by the power colour. Init runs
        // only if a paralyzed effect was returned.
        ParalyzedEffect pParalyzed = aEnemy.AddStatusEffect<ParalyzedEffect>(m_ZapZapData.GenericData.PowerColor, false);

        StatusEffectData pEffectData = new StatusEffectData();
        pEffectData.m_Duration = PowerUtil.GetEffect(m_ZapZapData.m_ParalyzedDuration, m_ZapZapData.GenericData.PowerColor);
        pEffectData.m_StatusClass = typeof(ParalyzedEffect);
        pEffectData.m_Color = Color.white;

        if (pParalyzed != null)
        {
            pParalyzed.Init(pEffectData);
        }
    }

    private void AddElectricGate(Collider aCol)
    {
        PlayingFX l_Gate  = MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_ElectricGate,
                                                                       m_ZapZapData.m_GateFXDuration, "Power", m_ZapZapData.m_GateFXFadeAt, false);

        // The gate effect must carry UltraArmorActivateGate. It is linked from the spawn holder to
        // the hit enemy.
        l_Gate.gameObject.GetComponent<UltraArmorActivateGate>().Init(m_TrapSpawnHolder, aCol.gameObject);

    }



    #endregion

}
