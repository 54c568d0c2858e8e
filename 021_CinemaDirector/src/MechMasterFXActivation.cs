/*
 * Plays the cast-time effect that summons a mech bot. The cannon and circuit meshes each dissolve
 * in over about a second, then the bot for the caster's knight type spawns with a glow effect for
 * the power's remaining duration. Afterwards the circuits and cannons dissolve out, and this
 * effect returns itself to its pool. A power cancel pools the spawned bot effect, and
 * MechMasterPower stops the sequence when the power ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MechMasterFXActivation : MonoBehaviour,IPoolableObject
{

    /// <summary>
    /// Seconds the activation sequence takes off the power's duration before the bot appears.
    /// </summary>
    private const float FX_ACTIVATION_TIME = 2.0f;

    /// <summary>
    /// Particle lifetime applied to the glow effect's emitters.
    /// </summary>
    private const float GLOW_PARTICLES_LIFETIME = 1.5f;


    public GameObject m_CircuitsFX;
    public GameObject m_TipFX;

    public GameObject m_LCanon;
    public GameObject m_RCanon;

    public Transform m_BotSpawnPoint;
    
    /// <summary>
    /// Effect instance that carries the bot. It is set once the bot spawns and pooled on cancel.
    /// </summary>
    private PlayingFX m_BotFX;
    
    private KnightController m_Caster;
    private MechMasterData m_Data;

    private RData m_CurrentBot;

    private Renderer m_CircuitsRenderer;
    private Renderer m_LCanonRenderer;
    private Renderer m_RCanonRenderer;

    /// <summary>
    /// Resets the dissolve of every mesh to 0 so a reused effect starts hidden, then starts the
    /// sequence and listens for cancels. The caster must be a KnightController, because
    /// GetBotToSpawn reads its knight type.
    /// </summary>
    public void Init(MechMasterData aData)
    {
        m_Data = aData;
        m_Caster = m_Data.m_Caster as KnightController; ;


        m_LCanonRenderer = m_LCanon.GetComponentInChildren<Renderer>();
        m_RCanonRenderer = m_RCanon.GetComponentInChildren<Renderer>();
        m_CircuitsRenderer = m_CircuitsFX.GetComponentInChildren<Renderer>();


        m_LCanonRenderer.material.SetFloat("_Dissolve", 0.0f);
        m_RCanonRenderer.material.SetFloat("_Dissolve", 0.0f);
        m_CircuitsRenderer.material.SetFloat("_Dissolve", 0.0f);


        m_CircuitsFX.SetActive(false);
        m_TipFX.SetActive(false);

        StartCoroutine(SpawnFXs());

        PowerActivationManager.Instance.PowerCanceled += OnPowerCanceled;


    }

    #region PowerLogic

    private void OnPowerCanceled(EPower aPower)
    {

        // Only a cancel of this power matters. Before the bot spawns, m_BotFX is still null and
        // nothing is pooled.
        if (aPower == m_Data.GenericData.PowerID)
        {
            if (m_BotFX != null)
            {
                m_BotFX.AddToPool();
                m_BotFX = null;
            }
        }
    }

    private IEnumerator SpawnFXs()
    {
        GetBotToSpawn();

        yield return StartCoroutine(SpawnCanons());

        m_CircuitsFX.SetActive(true);
        m_TipFX.SetActive(false);

        yield return StartCoroutine(SpawnCircuits());

        m_TipFX.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        // For example, if this returns 10 seconds, the bot lives 8 seconds after the 2-second
        // activation, and the fade wait is added on top for the effect lifetime.
        float duration = PowerUtil.GetDuration(m_Data.Duration, EPowerColor.BLUE);

        duration -= FX_ACTIVATION_TIME;

        // dissolve time will add  some time on the top, so we have to feed it
        float realDuration = duration + m_Data.m_WaitingTimeFadeParticules;
      
        MechMasterBot bot = null;
        

        PlayingFX glowFX  =   FXManager.Instance.PlayFX(m_Data.m_BotFX, m_BotSpawnPoint.position, Vector3.zero, realDuration,"Power",duration,false);

        FXManager.Instance.SetTimeParticleEmitters(glowFX.gameObject, GLOW_PARTICLES_LIFETIME);

        m_BotFX = FXManager.Instance.PlayFX(m_CurrentBot, m_BotSpawnPoint.position, Vector3.zero, realDuration, "Power", duration, m_Data.m_WantDissolveSpawnIn);
        // Parenting makes the glow follow the bot effect's transform.
        glowFX.transform.parent = m_BotFX.transform;


        bot = m_BotFX.GetComponentInChildren<MechMasterBot>();

        // ajust the rdoom of the bot
        bot.gameObject.transform.position = CombatManager.Instance.GetClosestPositionInArenaForObject(bot.Collider, bot.gameObject.transform.position);
        bot.Init(m_Data, m_BotSpawnPoint.position);

        // Dissolving out runs after the bot is live, then this effect pools its own PlayingFX.
        yield return StartCoroutine(UnSpawnCircuits());
        yield return StartCoroutine(UnSpawnCanons());

        PlayingFX fx = GetComponent<PlayingFX>();

        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }


    }

    /// <summary>
    /// Chooses the bot effect for the caster's knight type. Any other type leaves m_CurrentBot as
    /// it was.
    /// </summary>
    private void GetBotToSpawn()
    {
        switch (m_Caster.GetKnightType())
        {

            case EKnightType.Clay:
                m_CurrentBot = m_Data.m_ClayBot;
                break;
            case EKnightType.Aaron:
                m_CurrentBot = m_Data.m_AaronBot;
                break;
            case EKnightType.Macy:
                m_CurrentBot = m_Data.m_MacyBot;
                break;
            case EKnightType.Lance:
                m_CurrentBot = m_Data.m_LanceBot;
                break;
            case EKnightType.Axl:
                m_CurrentBot = m_Data.m_AxlBot;
                break;
            default: break;
        }

        
    }
    #endregion

    #region Dissolves
    /// <summary>
    /// Raises the dissolve value by frame time until it reaches 1, which takes about a second. The
    /// last value can overshoot slightly: 0.99 plus a 0.02 frame gives 1.01.
    /// </summary>
    private IEnumerator SpawnCircuits()
    {
        float dissolve = 0.0f;

        while (dissolve < 1.0f)
        {
            dissolve += Time.deltaTime;
            m_CircuitsRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    /// <summary>
    /// Mirror of SpawnCircuits, lowering the value from 1 to 0 or just below.
    /// </summary>
    private IEnumerator UnSpawnCircuits()
    {
        float dissolve = 1.0f;

        while (dissolve > 0.0f)
        {
            dissolve -= Time.deltaTime;
            m_CircuitsRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    /// <summary>
    /// Same ramp as SpawnCircuits, applied to both cannons together.
    /// </summary>
    private IEnumerator SpawnCanons()
    {
        float dissolve = 0.0f;

        while (dissolve < 1.0f)
        {
            dissolve += Time.deltaTime;
            m_LCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            m_RCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }
    }

    private IEnumerator UnSpawnCanons()
    {
        // Stops particle emission under this object before the cannons fade out.
        FXManager.Instance.StopParticleEmitters(this.gameObject);

        float dissolve = 1.0f;

        while (dissolve > 0.0f)
        {
            dissolve -= Time.deltaTime;
            m_LCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            m_RCanonRenderer.material.SetFloat("_Dissolve", dissolve);
            yield return null;
        }

    }

    #endregion

    #region pool

    public void OnEnterPool()
    {
        // Drops the cancel subscription made in Init.
        PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
    }

    public void OnExitPool()
    {

    }
    #endregion
}
