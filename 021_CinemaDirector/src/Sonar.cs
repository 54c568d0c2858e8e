/*
 * Sonar pulse on the world map. InitSonar sizes the particle and trigger sphere and hides the
 * object, Activate places it and starts the cooldown, and Update sweeps the sphere upward until
 * the duration ends. Each SonarCollectible it touches is reported to the SonarManager.
 */
using UnityEngine;
using BelmeZa;

public class Sonar : MonoBehaviour
{
    public ParticleSystem m_Particle;

    private SphereCollider m_DetectionZone;
    private float m_SonarCooldown;
    private float m_NextReadyTime;
    private float m_SonarDuration;
    private float m_ElapsedTime = 0;

    public void InitSonar(float aSonarCooldown, int aSonarSize, float aSonarDuration)
    {
        m_SonarCooldown = aSonarCooldown;
        m_SonarDuration = aSonarDuration;

        // The cooldown is kept above the duration, so a pulse ends before the next can start; a
        // cooldown of 2 with a duration of 3 becomes 3.1.
        if (m_SonarCooldown < m_SonarDuration + 0.1f)
        {
            m_SonarCooldown = m_SonarDuration + 0.1f;
        }

        ParticleSystem.MainModule particleMain = m_Particle.main;
        particleMain.startSize = aSonarSize;
        // Lifetime is one second shorter than the pulse but at least 1: duration 3 gives 2,
        // duration 1.5 gives 1.
        particleMain.startLifetime = Mathf.Max(aSonarDuration - 1.0f, 1);

        m_DetectionZone = gameObject.GetComponent<SphereCollider>();
        m_DetectionZone.radius = aSonarSize * 0.293f;

        gameObject.SetActive(false);
    }

    public bool IsReady()
    {
        return m_NextReadyTime < Time.time;
    }

    public void Activate(Vector3 aPosition)
    {
        transform.position = aPosition;
        m_NextReadyTime = Time.time + m_SonarCooldown;
        m_ElapsedTime = 0;
        Vector3 colliderCenter = Vector3.zero;
        // The sphere starts one radius below the sonar, and Update raises it by radius/duration
        // per second, so its center reaches zero when the pulse ends; with radius 2.93 and
        // duration 3 it climbs about 0.98 per second.
        colliderCenter.y = -m_DetectionZone.radius;

        m_DetectionZone.center = colliderCenter;

        gameObject.SetActive(true);
    }

    private void Update()
    {
        m_ElapsedTime += Time.deltaTime;

        if (m_ElapsedTime >= m_SonarDuration)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Vector3 colliderCenter = m_DetectionZone.center;
            colliderCenter.y += (m_DetectionZone.radius / m_SonarDuration) * Time.deltaTime;

            m_DetectionZone.center = colliderCenter;
        }
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if(aCol.GetComponent<SonarCollectible>() != null)
        {
            MonoSingleton<WorldMapManager>.Instance.SonarManager.RevealCollectible();
        }
    }
}
