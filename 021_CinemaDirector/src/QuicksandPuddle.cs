/*
 * Places a quicksand puddle that runs from a cast origin to a target point, dissolves in, then
 * slows and pulls whatever its EffectZone covers until the power's remaining time runs out. Spawn
 * must run first: it sets the positions, reads the QUICKSAND settings and starts DissolveAndSpawn,
 * which later uses those settings and the zone. When the wait ends, the coroutine clears the zone
 * statuses and shows the exit puddle. Uninit does the same cleanup on demand and stops or fades
 * the spawn sound. OnExitPool hides both puddles so a reused instance starts without them.
 */
using UnityEngine;
using BelmeZa;

public class QuicksandPuddle : MonoBehaviour, IPoolableObject
{
    public GameObject m_ToMove;
    public GameObject m_ToDissolve;
    public GameObject m_PuddleIn;
    public GameObject m_PuddleOut;
    public GameObject m_TrailRoot;

    private KnightController m_Caster;
    private QuicksandData m_PowerData;
    private EffectZone m_EffectZone;
    private AudioObject m_SpawnSFX;

    public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, KnightController aCaster)
    {
        m_Caster = aCaster;
        transform.position = aSpawnFrom;
        // The root sits at the origin and m_ToMove sits at the target. The two LookAt calls below
        // therefore make the trail root face the target and the target face back along the trail.
        m_ToMove.transform.position = aSpawnPosition;

        m_TrailRoot.transform.LookAt(m_ToMove.transform.position, Vector3.up);
        m_ToMove.transform.LookAt(m_TrailRoot.transform.position, Vector3.up);

        m_PowerData = PowerUtil.GetPowerData(EPower.QUICKSAND).SpecificData as QuicksandData;

        StopCoroutine(DissolveAndSpawn());
        StartCoroutine(DissolveAndSpawn());

        m_EffectZone = GetComponent<EffectZone>();

        // Play Spawn Sound For The Time Of the Power
        m_SpawnSFX = GameAudioManager.Instance.Play3DSound("Power_Quicksand", aSpawnPosition);

        if (m_SpawnSFX != null)
        {
            // The callback drops the reference once the sound finishes, so Uninit never stops or
            // fades a sound that has already ended.
            m_SpawnSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_SpawnSFX = null; });
        }
    }

    private System.Collections.IEnumerator DissolveAndSpawn()
    {
        Material matToDissolve = m_ToDissolve.GetComponent<Renderer>().material;
        matToDissolve.SetColor("_Color", Color.red);

        float progress = 0f;
        // progress counts seconds, so _Dissolve ramps from 0 up to about m_FadeInDissolveTime.
        // With a 1.5 s fade it reaches about 1.5 after about 1.5 s of frames.
        while (progress < m_PowerData.m_FadeInDissolveTime)
        {
            matToDissolve.SetFloat("_Dissolve", progress);
            progress += Time.deltaTime;
            yield return null;
        }

        Vector3 tmpLocalScale = m_PuddleIn.transform.localScale;
        tmpLocalScale.x = tmpLocalScale.y = tmpLocalScale.z = m_PowerData.m_QuicksandScale;
        m_PuddleIn.transform.localScale = tmpLocalScale;

        m_PuddleIn.SetActive(true);

        // Change global speed effect data
        ChangeGlobalSpeedEffectData glbSpeedEffectData = new ChangeGlobalSpeedEffectData();
        // The effect value is negated so the zone lowers speed. Both statuses below use duration
        // -1 and stay on the zone until ClearAllStatuses runs in Disappear.
        glbSpeedEffectData.m_SpeedMultiplier = -PowerUtil.GetEffect(m_PowerData.m_Slow, m_PowerData.GenericData.PowerColor);
        glbSpeedEffectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        glbSpeedEffectData.m_Duration = -1;
        glbSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
        glbSpeedEffectData.m_Caster = m_Caster;

        m_EffectZone.AddStatus(glbSpeedEffectData);

        // Pull Effect Data
        PullEffectData pullEffectData = new PullEffectData();
        pullEffectData.m_PullOrigin = m_ToMove.transform.position;
        pullEffectData.m_PullAcc = m_PowerData.m_PullAcc;
        pullEffectData.m_SoundToPlayOnInit = "Power_Quicksand_Impact";                      // SFX
        pullEffectData.m_FXToPlayOnHit = m_PowerData.m_FX_PullEffect;
        pullEffectData.m_FXToPlayOnHit_Pool = "Power";
        pullEffectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        pullEffectData.m_Duration = -1;
        pullEffectData.m_StatusClass = typeof(PullEffect);
        pullEffectData.m_Caster = m_Caster;

        m_EffectZone.AddStatus(pullEffectData);

        // The puddle stays for whatever time PowerActivationManager reports as remaining at the
        // moment the statuses are added.
        yield return new WaitForSeconds(PowerActivationManager.Instance.RemainingTime);
        Disappear();
        SpawnPuddleOut();
    }

    public void OnEnterPool() { }

    public void OnExitPool()
    {
        m_PuddleIn.SetActive(false);
        m_PuddleOut.SetActive(false);
    }

    public void Disappear()
    {
        StopAllCoroutines();
        FXManager.Instance.StopParticleEmitters(m_PuddleIn, false);
        m_EffectZone.ClearAllStatuses();
    }

    public void SpawnPuddleOut()
    {
        Vector3 tmpLocalScale = m_PuddleOut.transform.localScale;
        tmpLocalScale.x = tmpLocalScale.y = tmpLocalScale.z = m_PowerData.m_QuicksandScale;
        m_PuddleOut.transform.localScale = tmpLocalScale;

        m_PuddleOut.SetActive(true);
    }

    public void Uninit(bool aIsPowerCanceled)
    {
        Disappear();
        FXManager.Instance.StopParticleEmitters(m_PuddleOut, false);

        // A canceled power cuts the sound off at once; a normal end fades it to zero volume.
        StopOrFadeSFX(m_SpawnSFX, aIsPowerCanceled);
        m_SpawnSFX = null;
    }

    private void StopOrFadeSFX(AudioObject aAudioObj, bool aShouldStop)
    {
        if (aAudioObj != null)
        {
            if (aShouldStop)
            {
                aAudioObj.Stop();
            }
            else
            {
                GameAudioManager.Instance.FadeSound(aAudioObj, 0f);
            }
        }
    }
}
