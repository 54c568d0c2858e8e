/*
 * Drives one crystal ball of the crystal balls power. The ball becomes a trigger 1.2 seconds after
 * Init, and an enemy entering it starts the auto-destruct countdown. After the countdown the ball
 * explodes, damages, untaunts and blinds enemies in range, and hides itself. The taunted and
 * blinded lists passed to Init are shared by reference with the owning CrystalBalls and every
 * sibling ball, while the per-ball lists track only this ball's enemies. The owner follows
 * progress through TriggerAutoDestructEvent when the countdown starts and CheckForcePowerDone
 * after the explosion. OnPowerDone ends every effect this ball still holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using System;

public class CrystalBall : MonoBehaviour
{
    // Events
    public event Action<CrystalBall> CheckForcePowerDone;
    public event Action TriggerAutoDestructEvent;

    // Properties
    // FX
    public GameObject m_Sparkle;
    public GameObject m_ElectricLineLeft;
    public GameObject m_ElectricLineRight;
    public Animator m_Animator;

    private const float EXPLODE_DURATION = 1.5f;

    // Power data
    private CrystalBallsData m_PowerData;

    // List of enemies
    private List<CharacterController> m_GlobalTauntedEnemies;
    /// <summary>
    /// Also shared; ApplyBlindEffect won't add a second blind to an enemy still listed here by any
    /// ball.
    /// </summary>
    private List<CharacterController> m_GlobalBlindedEnemies;
    private List<CharacterController> m_TauntedEnemies;
    private List<CharacterController> m_BlindedEnemies;

    // Essentails
    private Collider m_Collider;
    private ParticleSystem m_ParticleSystem;

    // Electric FX
    private LineRenderer m_LeftLineRenderer;
    private LineRenderer m_RightLineRenderer;

    // Hit data
    private HitData m_HitData;
    private const string BLIND_ID = "Blind";
    /// <summary>
    /// Set when the countdown starts; the owner's timed ExplodeAll reads it so it doesn't restart
    /// this ball's countdown.
    /// </summary>
    private bool m_IsAutoDestructTriggered;
    public bool IsAutoDestructTriggered { get { return m_IsAutoDestructTriggered; } set { m_IsAutoDestructTriggered = value; } }
    
    // =================================================
    // Accessors
    // =================================================
    public LineRenderer LeftLineRenderer { get { return m_LeftLineRenderer; } set { m_LeftLineRenderer = value; } }
    public LineRenderer RightLineRenderer { get { return m_RightLineRenderer; } set { m_RightLineRenderer = value; } }

    public List<CharacterController> TauntedEnemies { get { return m_TauntedEnemies; } }
    // =================================================

    // =================================================
    // Logic
    // =================================================

    public void Init(CrystalBallsData aPowerData, List<CharacterController> aTauntedEnemies, List<CharacterController> aBlindedEnemies, HitData aHitData)
    {
        m_PowerData = aPowerData;

        m_GlobalTauntedEnemies = aTauntedEnemies;
        m_GlobalBlindedEnemies = aBlindedEnemies;

        m_HitData = aHitData;

        m_Collider = GetComponent<Collider>();
        m_ParticleSystem = GetComponent<ParticleSystem>();
        ParticleSystem.MainModule mainSystem = m_ParticleSystem.main;
        mainSystem.startColor = (ParticleSystem.MinMaxGradient)m_PowerData.m_BallInitColor;

        // EnableFX(true) also activates this game object, which must come before StartCoroutine
        // below because Unity won't run coroutines on an inactive object.
        EnableFX(true);

        m_TauntedEnemies = new List<CharacterController>();
        m_BlindedEnemies = new List<CharacterController>();

        m_IsAutoDestructTriggered = false;

        StartCoroutine(ActivateCrystalBall());
        m_Animator.ResetTrigger("Shake");
    }

    private IEnumerator ActivateCrystalBall()
    {
        // The ball only reacts to entering enemies once this coroutine makes the collider a
        // trigger.
        yield return new WaitForSeconds(1.2f);
        m_Collider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Shifting 1 by the layer index builds that layer's bit, so the AND is nonzero only for a
        // layer included in the ENEMY mask; for example, layer 9 gives 512.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
            // Turning the trigger off at once stops later enemy entries during the countdown from
            // starting it again.
            m_Collider.isTrigger = false;
            StartCoroutine(TriggerAutoDestruct());
        }
    }

    public IEnumerator TriggerAutoDestruct()
    {
        // The particles switch to the auto-destruct color and the owner is notified, and its
        // handler recolors every ball's lines and sparkles.
        ParticleSystem.MainModule mainSystem = m_ParticleSystem.main;
        mainSystem.startColor = (ParticleSystem.MinMaxGradient)m_PowerData.m_AutoDestructColor;

        if (TriggerAutoDestructEvent != null)
        {
            TriggerAutoDestructEvent();
        }

        m_IsAutoDestructTriggered = true;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PowerData.AutoDestructMode_SFX, gameObject.transform.position);
        m_Animator.SetTrigger("Shake");

        // Wait to trigger the autodestruct mode
        yield return new WaitForSeconds(m_PowerData.m_TriggerDuration);
        // Runs after m_TriggerDuration seconds, 2 by default; this coroutine is started either by
        // OnTriggerEnter or by the owner's ExplodeAll.
        Explode();
    }

    private void Explode()
    {
        // Explosion fx
        PlayingFX explodeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ExplodeFX, gameObject.transform.position, Vector3.zero, EXPLODE_DURATION, "Power", -1f, false, false);
        explodeFX.GetComponent<FXStartColor>().SetColor(m_PowerData.m_ExplosionColor);

        // Explode SFX
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_PowerData.Explode_SFX, explodeFX.transform.position);
        // This deactivates the ball's game object, and the owner counts a ball as exploded once
        // activeSelf is false, so it must happen before CheckForcePowerDone is raised below.
        EnableFX(false);
        
        // Every enemy this ball taunted is released and removed from the shared taunt list,
        // whether or not it is within blast range.
        RemoveTauntedEffectForAll();
        ApplyDamage();

        if (CheckForcePowerDone != null)
        {
            CheckForcePowerDone(this);
        }
    }

    private void RemoveTauntedEffectForAll()
    {
        for (int i = 0; i < m_TauntedEnemies.Count; i++)
        {
            RemoveTauntedEffect(m_TauntedEnemies[i]);
        }

        m_TauntedEnemies.Clear();
    }

    private void RemoveTauntedEffect(CharacterController aEnemy)
    {
        TauntBehaviour lTauntBehaviour = aEnemy.GetComponent<TauntBehaviour>();
        if (lTauntBehaviour != null)
        {
            lTauntBehaviour.OnInterrupted();
        }
        m_GlobalTauntedEnemies.Remove(aEnemy);
    }

    private void ApplyDamage()
    {
        // Enemies within m_ExplosionRadius (2.5 by default) are gathered. Each targetable one is
        // watched for death, hit, untaunted and blinded.
        List<CharacterController> lCharacterControllerList = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_PowerData.m_ExplosionRadius, null, (int)LayerMaskConstants.ENEMY);
        if (lCharacterControllerList != null)
        {
            for (int i = 0; i < lCharacterControllerList.Count; i++)
            {
                if (lCharacterControllerList[i].IsTargetable())
                {
                    lCharacterControllerList[i].DeathReached += OnDeathReached;
                    lCharacterControllerList[i].ReceiveHit(m_HitData);

                    RemoveTauntedEffect(lCharacterControllerList[i]);

                    ApplyBlindEffect(lCharacterControllerList[i]);
                }
            }
        }
    }

    private void ApplyBlindEffect(CharacterController aEnemy)
    {
        // Enemies already blinded by any ball are skipped, and the blind is recorded only if
        // AddStatusEffect returned an effect.
        if (aEnemy.IsTargetable() && !m_GlobalBlindedEnemies.Contains(aEnemy))
        {
            BlindEffect lBlindEffect = aEnemy.AddStatusEffect<BlindEffect>(m_PowerData.GenericData.PowerColor);

            if (lBlindEffect != null)
            {
                BlindEffectData lBlindData = new BlindEffectData();
                // The duration is m_BlindDuration (4 by default) passed through
                // PowerUtil.GetEffect with the power color.
                lBlindData.m_Duration = PowerUtil.GetEffect(m_PowerData.m_BlindDuration, m_PowerData.GenericData.PowerColor);
                lBlindData.m_PowerColor = m_PowerData.GenericData.PowerColor;
                lBlindData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;
                lBlindEffect.Init(lBlindData);
                m_BlindedEnemies.Add(aEnemy);
                m_GlobalBlindedEnemies.Add(aEnemy);

                // The done callback removes the enemy from both blind lists; the owner forces the
                // power done only once the shared blind list is empty.
                lBlindEffect.RegisterEffectDone(OnBlindEffectDone);
            }
        }
    }

    private void OnBlindEffectDone(CharacterController aEnemy, StatusEffect aEffect)
    {
        aEffect.UnregisterEffectDone(OnBlindEffectDone);
        // These null checks let callbacks that arrive after OnPowerDone has nulled the lists do
        // nothing.
        if (m_BlindedEnemies != null)
        {
            m_BlindedEnemies.Remove(aEnemy);
        }

        if (m_GlobalBlindedEnemies != null)
        {
            m_GlobalBlindedEnemies.Remove(aEnemy);
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // Unsubscribing first keeps this handler from running again for the same enemy; the enemy
        // is then purged from all four lists.
        aEnemy.DeathReached -= OnDeathReached;

        if (m_BlindedEnemies != null)
        {
            m_BlindedEnemies.Remove(aEnemy);
        }

        if (m_GlobalBlindedEnemies != null)
        {
            m_GlobalBlindedEnemies.Remove(aEnemy);
        }

        if (m_TauntedEnemies != null)
        {
            m_TauntedEnemies.Remove(aEnemy);
        }
        
        if (m_GlobalTauntedEnemies != null)
        {
            m_GlobalTauntedEnemies.Remove(aEnemy);
        }
    }

    private void EnableFX(bool aEnable)
    {
        m_Sparkle.SetActive(aEnable);
        m_ElectricLineLeft.SetActive(aEnable);
        m_ElectricLineRight.SetActive(aEnable);
        // This object's active state doubles as the ball's alive flag, which CrystalBalls reads.
        gameObject.SetActive(aEnable);       
    }

    public void SetLineRenderersColors(bool aAutoDestructColor)
    {
        // Both renderers must already be cached, which the owner does lazily when entering
        // auto-destruct mode; until then this call changes nothing.
        if (m_LeftLineRenderer != null && m_RightLineRenderer != null)
        {
            if (aAutoDestructColor)
            {
                m_LeftLineRenderer.startColor = m_PowerData.m_ElectricAutoDestructColor;
                m_LeftLineRenderer.endColor = m_PowerData.m_ElectricAutoDestructColor;

                m_RightLineRenderer.startColor = m_PowerData.m_ElectricAutoDestructColor;
                m_RightLineRenderer.endColor = m_PowerData.m_ElectricAutoDestructColor;
            }
            else
            {
                m_LeftLineRenderer.startColor = m_PowerData.m_ElectricInitColor;
                m_LeftLineRenderer.endColor = m_PowerData.m_ElectricInitColor;

                m_RightLineRenderer.startColor = m_PowerData.m_ElectricInitColor;
                m_RightLineRenderer.endColor = m_PowerData.m_ElectricInitColor;
            }
        }
    }

    public void SetSparkleColor(bool aAutoDestructColor)
    {
        // The sparkle reuses the electric colors, chosen by the same flag as the lines.
        Color lColor = aAutoDestructColor ? m_PowerData.m_ElectricAutoDestructColor : m_PowerData.m_ElectricInitColor;
        ParticleSystem lParticleSystem = m_Sparkle.GetComponent<ParticleSystem>();
        if (lParticleSystem != null)
        {
            ParticleSystem.MainModule mainSystem = lParticleSystem.main;
            mainSystem.startColor = (ParticleSystem.MinMaxGradient)lColor;
        }
    }

    public void OnPowerDone()
    {
        // Blinds on this ball's enemies are ended and its taunts interrupted, then both per-ball
        // lists are nulled so later blind or death callbacks skip them.
        m_Collider.isTrigger = false;

        for (int i = 0; i < m_BlindedEnemies.Count; i++)
        {
            BlindEffect lEffect = m_BlindedEnemies[i].GetComponent<BlindEffect>();
            if (lEffect != null)
            {
                lEffect.EndEffect();
            }
        }
        m_BlindedEnemies.Clear();
        m_BlindedEnemies = null;

        if (m_TauntedEnemies != null)
        {
            for (int i = 0; i < m_TauntedEnemies.Count; i++)
            {
                TauntBehaviour lTauntBehaviour = m_TauntedEnemies[i].GetComponent<TauntBehaviour>();
                if (lTauntBehaviour != null)
                {
                    lTauntBehaviour.OnInterrupted();
                }
            }
        }

        m_TauntedEnemies.Clear();
        m_TauntedEnemies = null;

    }
}
