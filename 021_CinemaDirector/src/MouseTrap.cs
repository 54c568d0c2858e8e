/*
 * Runs one pooled trap that falls, lands and then snaps on enemies. Init resets every per-use
 * field, so a reused instance starts with its collider on, falling, its animation stopped, its
 * impact FX hidden and fully visible. Landing on a ground-layer collider freezes and arms it.
 * After that, an enemy-layer collider triggers one area hit on every targetable enemy within
 * m_Radius and disables the collider so the trap cannot fire again. It then starts Dissolve, which
 * fades the materials and returns the object to the pool.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BelmeZa;

public class MouseTrap : MonoBehaviour
{
    private const int GROUND_LAYER_MASK = 1024;
    private const int ENEMY_TEAM_LAYER_MASK = 65536;

    public Animation m_Animation;
    public GameObject m_ImpactFX;

    private Rigidbody m_Rigidbody;
    private Collider m_Collider;

    private HitData m_HitData;
    private MouseTrapData m_Data;
    private CharacterController m_Caster;

    private Renderer[] m_Renderers;

    private bool m_TouchedGround;
    private bool m_IsDissolved;

    public void Init(MouseTrapData aData, CharacterController aKnight, int aIndex)
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();
        m_Collider.enabled = true;
        SetRigidBody(false);
        m_Data = aData;
        m_Caster = aKnight;

        m_Animation.Stop();
        m_ImpactFX.SetActive(false);
        m_TouchedGround = false;
        // m_TouchedGround must start false so that enemies brushed while the trap is falling are
        // ignored until it lands.
        m_IsDissolved = false;
        InitEffect(aData, aKnight);
        InitRenderers();
    }

    private void InitEffect(MouseTrapData aData, CharacterController aKnight)
    {
        m_HitData = new HitData(aData.m_FlatBaseDamage, m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = aData.m_TrapDamage,
            PowerColor = aData.GenericData.PowerColor
        };
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if (((1 << aCol.gameObject.layer) & GROUND_LAYER_MASK) != 0) // Ground
        {
            SetRigidBody(true);
            m_ImpactFX.SetActive(true);
            m_TouchedGround = true;
        }
        else if (m_TouchedGround && ((1 << aCol.gameObject.layer) & ENEMY_TEAM_LAYER_MASK) != 0) // Enemy
        {
            // The enemy list comes from a radius query around the trap, not from aCol, so one
            // trigger can hit several enemies; the sound and FX are still placed at aCol, once for
            // each enemy hit.
            List<CharacterController> aCharList = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_Radius, null, ENEMY_TEAM_LAYER_MASK);

            for (int i = 0; i < aCharList.Count; i++)
            {
                if (aCharList[i] != null && aCharList[i].IsTargetable())
                {
                    MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("AttackHit_SFX", aCol.transform, 1.0f, 0);
                    m_Animation.Play();
                    aCharList[i].ReceiveHit(m_HitData);
                    MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactFX, aCol.transform.position, Vector3.zero, 1.5f, "Power", -1.0f, false, false);
                }
            }

            // This runs even when no enemy in range is targetable, so the trap fades after its
            // first enemy contact either way.
            m_Collider.enabled = false;
            StartCoroutine(Dissolve());
        }
    }

    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;
    }

    public IEnumerator Dissolve()
    {
        yield return new WaitForSeconds(m_Data.m_DelayToFadeTrap);

        m_IsDissolved = true;

        MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject, false);
        // _Dissolve drops from 1 by Time.deltaTime each frame, and the loop stops once it falls
        // below -1. The fade therefore lasts about two seconds at any frame rate, for example
        // roughly 120 frames at 60 fps.
        float aDissolve = 1.0f;

        while (aDissolve > -1.0f)
        {
            aDissolve -= Time.deltaTime;

            for (int i = 0; i < m_Renderers.Length; i++)
            {
                // Renderer.materials returns this renderer's own material instances, so setting
                // _Dissolve affects only this trap.
                Material[] aMaterials = m_Renderers[i].materials;

                for (int j = 0; j < aMaterials.Length; j++)
                {
                    aMaterials[j].SetFloat("_Dissolve", aDissolve);
                }
            }

            yield return null;
        }

        AddToPool();
    }

    private void InitRenderers()
    {
        // Renderers are re-read on every Init and each material's _Dissolve is set to 1, which
        // undoes the fade left from the previous use of this pooled object.
        m_Renderers = GetComponentsInChildren<Renderer>();

        for (int i = 0; i < m_Renderers.Length; i++)
        {
            Material[] aMaterial = m_Renderers[i].materials;
            for (int j = 0; j < aMaterial.Length; j++)
            {
                aMaterial[j].SetFloat("_Dissolve", 1.0f);
            }
        }
    }

    public void AddToPool()
    {
        // Does nothing when no PlayingFX is attached.
        PlayingFX aPlayingFX = GetComponent<PlayingFX>();

        if (aPlayingFX != null)
        {
            aPlayingFX.AddToPool();
        }
    }

    public bool IsDissolved()
    {
        // True from the moment the fade starts, after m_DelayToFadeTrap, not only once it has
        // ended.
        return m_IsDissolved;
    }
}
