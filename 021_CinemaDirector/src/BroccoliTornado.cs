/*
 * Runs the tornado body behind the broccoli power. The base tornado is set up first, and then the
 * spawn loop drops a broccoli at the tornado every m_BroccoliFrequency seconds. A second coroutine
 * stops that loop once the tornado duration has passed. Each broccoli that carries a Poulet
 * component gets a heal value scaled by the power color. Hits use this power's impact effect and
 * sound. PowerDone pools or fades every broccoli it spawned before passing control to the base.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BroccoliTornado : AbstractTornado
{
    BroccoliTornadoData m_Data;
    PlayingFX m_ActivateFX;
    List<PlayingFX> m_Broccolis;
    Coroutine m_BroccoSpawnCoroutine;
    /// <summary>
    /// Lets the base tornado read this power's data through the shared abstract type.
    /// </summary>
    protected override AbstractTornadoData Data { get { return m_Data; } }

    public void Init(Vector3 aDirection, CharacterController aCaster,
        BroccoliTornadoData aData, float aTornadoDuration)
    {
        m_Data = aData;
        InitTornado(aDirection, aCaster, aData);
        m_Broccolis = new List<PlayingFX>();
        StopCoroutine(ManageBroccoliSpawn());
        // The handle is kept so BroccoTornadoLogic can stop exactly this spawn loop.
        m_BroccoSpawnCoroutine = StartCoroutine(ManageBroccoliSpawn());
        StartCoroutine(BroccoTornadoLogic(aTornadoDuration));
    }

    protected override void PlayTornadoInitFXs()
    {
        m_ActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BurstFX, 
            transform.position, Vector3.zero, 2f, "Power", -1f, false, false);
    }

    IEnumerator BroccoTornadoLogic(float aTornadoDuration)
    {
        yield return new WaitForSeconds(aTornadoDuration);
        // Only the spawning stops here; the tornado itself keeps running until PowerDone.
        StopCoroutine(m_BroccoSpawnCoroutine);
        m_BroccoSpawnCoroutine = null;
    }

    IEnumerator ManageBroccoliSpawn()
    {

        while (true)
        {
            // The wait comes before the spawn, so no broccoli appears at the start. For example,
            // with a frequency of 2, spawns happen at 2, 4, and so on.
            yield return new WaitForSeconds(m_Data.m_BroccoliFrequency);
            SpawnBroccoli();
        }
    }

    protected override HitData GenerateHitData()
    {
        HitData data = base.GenerateHitData();
        data.HitFX = m_Data.m_ImpactFX;
        data.FxPoolName = "Power";
        data.HitSoundName = m_Data.m_HitSfxLinkage;
        return data;
    }

    void SpawnBroccoli()
    {
        // The heal per broccoli is scaled by the power color before it is passed to each pickup.
        float health = PowerUtil.GetEffect(m_Data.m_HealPerBroccoli, m_Data.GenericData.PowerColor);
        PlayingFX broccoliFx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BroccoliFX, transform.position,
                                                        Vector3.zero, m_Data.m_BroccoliLifeTime, 
                                                        "Power", -1f, false, false);
        if (broccoliFx.GetComponent<Poulet>() != null)
        {
            broccoliFx.GetComponent<Poulet>().Init(health, "Power", transform.position, true, false);
        }
        // Every spawned effect is tracked, including those without Poulet, so PowerDone can clean
        // them all up.
        m_Broccolis.Add(broccoliFx);
    }

    public override void OnEnterPool()
    {
        if (m_ActivateFX != null)
        {
            m_ActivateFX.Stop();
            m_ActivateFX = null;
        }
        StopAllCoroutines();
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void PowerDone(bool aIsCanceled)
    {
        StopAllCoroutines();

        if (m_Broccolis != null)
        {
            PlayingFX fx;
            for (int i = 0; i < m_Broccolis.Count; i++)
            {
                fx = m_Broccolis[i];
                // Effects that are gone or no longer active, for example ones already pooled after
                // their lifetime, are skipped.
                if (fx != null && fx.isActiveAndEnabled)
                {
                    // A cancel removes the broccolis at once; a normal end fades them with an
                    // argument of 1.
                    if (aIsCanceled)
                    {
                        fx.AddToPool();
                    }
                    else
                    {
                        fx.FadeAndAddToPool(1);
                    }
                }
            }

            m_Broccolis.Clear();
            m_Broccolis = null;
        }

        base.PowerDone(aIsCanceled);
    }
}
