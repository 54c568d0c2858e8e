/*
 * Opens a slow-zone portal at the vortex position, placed just above the ground. Appear raises a
 * dissolve value for about one second. It then activates the portal effect with the phase-three
 * data and damage, switches on the pull, and starts Disappear to lower the value again. While the
 * pull is active and the game is not paused, Update drags the knight cached at Init toward the
 * portal. Disabling the object ends the pull.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class JestroSlowZoneSpawner : MonoBehaviour
{
    private JestroPhase3Data mJestroData;
    private int mVortexDamage;

    private Transform m_KnightTransform;
    private Rigidbody m_KnightRigidBody;

    public JestroSlowZone m_PortalFX;
    public Transform m_ToMove;
    public Renderer m_ToDissolve;

    private bool m_IsPortalActive = false;

    public void Init(Vector3 aStartPos, Vector3 aVortexPos, JestroPhase3Data aData, int aVortexDamage)
    {
        mJestroData = aData;
        mVortexDamage = aVortexDamage;
        m_ToMove.transform.position = new Vector3(aVortexPos.x, 0.2f, aVortexPos.z);
        // The knight is cached once, so the pull keeps targeting this knight for the portal's
        // whole life.
        m_KnightTransform = MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform;
        m_KnightRigidBody = m_KnightTransform.GetComponent<Rigidbody>();


        m_IsPortalActive = false;
        StartCoroutine("Appear");
    }

    public void Kill()
    {
        StopAllCoroutines();
        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
        }
    }

    private IEnumerator Appear() //From the ground
    {
        float lProgress = 0f;
        while (lProgress < 1f)
        {
            lProgress += Time.deltaTime;
            m_ToDissolve.material.SetFloat("_Dissolve", lProgress);
            yield return null;
        }

        m_IsPortalActive = true;
        m_PortalFX.gameObject.SetActive(true);
        m_PortalFX.Init(mJestroData, mVortexDamage);
        // Disappear only fades the material. The pull stays on until the object is disabled or
        // reinitialised.
        StartCoroutine("Disappear");
    }

    private IEnumerator Disappear() //Sink
    {
        float lProgress = 1f;
        while (lProgress > 0f)
        {
            lProgress -= Time.deltaTime;
            m_ToDissolve.material.SetFloat("_Dissolve", lProgress);
            yield return null;
        }
    }

    private void Update()
    {
        if (m_IsPortalActive && !MonoSingleton<CombatManager>.Instance.IsGamePaused())
        {
            //Pullback toward center
            Vector3 lDirToCenter = m_KnightTransform.position - m_PortalFX.transform.position;
            // The vector points from the portal to the knight, so negating it pulls the knight in.
            // Scaling by deltaTime over fixedDeltaTime spreads about 30 units per physics step
            // across frames. At 60 fps with a 0.02 step, that is 0.83 of the force each frame.
            m_KnightRigidBody.AddForce(-lDirToCenter.normalized* 30f * (Time.deltaTime / Time.fixedDeltaTime), ForceMode.Acceleration);
        }
    }

    private void OnDisable()
    {
        m_IsPortalActive = false;
        // Turning off the portal effect here means a pooled spawner comes back without a live
        // zone.
        m_PortalFX.gameObject.SetActive(false);
    }
}
