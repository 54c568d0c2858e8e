/*
 * Drops a falling pickup that heals the hero who touches it. Init must run first: it caches the
 * Rigidbody, lets the body fall under gravity and builds the heal data from the power settings. On
 * touching a ground-layer collider the body turns kinematic and stops. On touching a player-team
 * collider that has a CharacterController, it applies or refreshes a heal effect, plays a sound
 * and returns itself to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class Cheese : MonoBehaviour
{
    /// <summary>
    /// Layer tests shift 1 by the collider's layer and AND the result with the mask; layer 10 gives
    /// 1 &lt;&lt; 10 = 1024 and passes this ground check, and layer 15 gives 32768 and passes the
    /// hero check.
    /// </summary>
    private const int GROUND_LAYER_MASK = 1024;
    private const int PLAYER_TEAM_LAYER_MASK = 32768;

    private HealEffectData m_HealData;
    private Rigidbody m_Rigidbody;

    private EPowerColor m_PowerColor;
    private List<EElement> m_StatusElement;

    public void Init(MouseTrapData aData, CharacterController aKnight, int aIndex)
    {
        m_PowerColor = aData.GenericData.PowerColor;
        m_StatusElement = aData.GenericData.m_PowerElement;

        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        // False means non-kinematic with gravity on, so the cheese starts falling from where
        // MouseTrapPower placed it.
        SetRigidBody(false);
        InitEffect(aData, aKnight);
    }

    private void InitEffect(MouseTrapData aData, CharacterController aKnight)
    {
        m_HealData = new HealEffectData(PowerUtil.GetEffect(aData.m_HealPer, aData.GenericData.PowerColor));
        m_HealData.m_Caster = aKnight;
        m_HealData.m_StatusClass = typeof(HealEffect);
        m_HealData.m_PowerColor = aData.GenericData.PowerColor;
        m_HealData.m_PowerElement = m_StatusElement;
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if (((1 << aCol.gameObject.layer) & GROUND_LAYER_MASK) != 0) // Ground
        {
            SetRigidBody(true);
        }
        else if (((1 << aCol.gameObject.layer) & PLAYER_TEAM_LAYER_MASK) != 0) // Hero
        {
            CharacterController aChar = aCol.gameObject.GetComponent<CharacterController>();
            if (aChar != null)
            {
                AddHealEffect(aChar);
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(" Heal_SFX", aCol.transform, 1.0f, 0);
                PlayingFX playingFX = GetComponent<PlayingFX>();
                if (playingFX != null)
                {
                    // The cheese returns to the pool only when a CharacterController was found;
                    // other player-team colliders leave it in place.
                    playingFX.AddToPool();
                    playingFX = null;
                }
            }
        }
    }

    private void AddHealEffect(CharacterController aCharacter)
    {
        if (aCharacter != null)
        {
            // On vérifie s'il n'y a pas déjà un effet
            HealEffect healEffect = aCharacter.GetComponent<HealEffect>();
            // An existing HealEffect is reset only when its Caster is the touched character's own
            // GameObject. Otherwise a new one is added through AddStatusEffect and initialised
            // with m_HealData, and a null result is skipped.
            if (healEffect != null && healEffect.Caster == aCharacter.gameObject)
            {
                healEffect.Reset();
            }
            else
            {
                healEffect = aCharacter.AddStatusEffect<HealEffect>(m_PowerColor, false);
                if (healEffect != null)
                {
                    healEffect.Init(m_HealData);
                }
            }
        }
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }
}
