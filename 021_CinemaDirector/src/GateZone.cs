/*
 * Runs a world-map gate that opens when unlocked. OnGateUnlocked turns off the collider, fades the
 * hologram and then takes one of two paths. With no knight type, it plays an Animator open state.
 * Otherwise it hides a named lock child and shows the unlock effect and the arrow. FillMissionIds
 * records which missions' combat cubes sit under the gate, so IsLeadingToMissionId can answer
 * lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GateZone : MonoBehaviour
{
    /// <summary>
    /// None selects the animated-gate path in OnGateUnlocked. Any other value selects the
    /// lock-and-arrow path.
    /// </summary>
    public EKnightType m_KnightZone;
    public GameObject m_FXHologram = null;
    public GameObject m_FXUnlock = null;
    public GameObject m_FXGoArrow = null;
    public GameObject m_LockGO = null;
    public float m_DenivellationY = 0.0f;
    /// <summary>
    /// Seconds between stopping the hologram's particles and disabling the hologram, giving the
    /// emitted particles time to play out.
    /// </summary>
    public float m_WaitingTimeFade = 10.0f;
    [ReadOnlyAttribute]
    public List<int> m_AccessibleMissionList = new List<int>();

    private Animator m_Animator = null;

    /// <summary>
    /// Sets the starting effect state: the hologram is shown, and the unlock effect and arrow stay
    /// hidden until OnGateUnlocked.
    /// </summary>
    private void Awake()
    {
        if (m_FXHologram)
        {
            m_FXHologram.SetActive(true);
        }
        if (m_FXUnlock)
        {
            m_FXUnlock.SetActive(false);
        }
        if (m_FXGoArrow)
        {
            m_FXGoArrow.SetActive(false);
        }
    }

    /// <summary>
    /// aOpenImmediately skips the transition. It uses the fast animation, plays no sound, skips the
    /// unlock effect and hides the hologram at once.
    /// </summary>
    public void OnGateUnlocked(bool aOpenImmediately)
    {
        BoxCollider lCollider = this.gameObject.GetComponent<BoxCollider>();
        if (lCollider != null)
        {
            lCollider.enabled = false;
        }
        else
        {
        }
        
        // Looked up at unlock time. The None path needs it, because SetBool is called on it
        // without a null check.
        m_Animator = GetComponentInChildren<Animator>();

        StartCoroutine(FadeHologram(aOpenImmediately));
        
        if (m_KnightZone == EKnightType.None)
        {
            if (aOpenImmediately)
            {
                // These parameter names must match those in the gate's Animator controller.
                m_Animator.SetBool("isOpenFast", true);
            }
            else
            {
                m_Animator.SetBool("isOpen", true);
                GameAudioManager.Instance.Play2DSound("GateAnimation_SFX", 1.0f);
            }
            if (m_LockGO != null)
            {
                FXManager.Instance.StopParticleEmitters(m_LockGO);
            }
        }
        else
        {
            if (!aOpenImmediately)
                GameAudioManager.Instance.Play2DSound("VehicleGateAnimation_SFX", 1.0f);
            // Found by exact child name, so renaming that child in the prefab silently skips
            // hiding the lock.
            Transform lInactiveLock = transform.Find("ZoneGate_A_Lock_WM");
            if (lInactiveLock != null && lInactiveLock.gameObject != null)
            {
                lInactiveLock.gameObject.SetActive(false);
            }
            else
            {
            }

            if (!aOpenImmediately && m_FXUnlock)
            {
                m_FXUnlock.SetActive(true);
            }
            if (m_FXGoArrow)
            {
                m_FXGoArrow.SetActive(true);
            }

            SetArrowPosition();
        }
    }

    private void SetArrowPosition()
    {
        if (m_FXGoArrow != null)
        {
            m_FXGoArrow.transform.SetParent(transform); //We set parent so that the transform.Find pathway remains constant
            m_FXGoArrow.transform.rotation = transform.rotation;

            Vector3 lPosition = m_FXGoArrow.transform.position;
            // The offset is added to the current height, so each call raises the arrow by
            // m_DenivellationY again.
            lPosition.y += m_DenivellationY; 
            m_FXGoArrow.transform.position = lPosition;
        }
    }

    private IEnumerator FadeHologram(bool aOpenImmediately)
    {
        if (m_FXHologram == null)
            yield break;

        if (aOpenImmediately)
        {
            m_FXHologram.SetActive(false);
            yield break;
        }

        ParticleSystem lHologramPS = m_FXHologram.GetComponentInChildren<ParticleSystem>();
        if (lHologramPS == null)
        {
            m_FXHologram.SetActive(false);
            yield break;
        }
        // Stopping the system halts new emission while live particles finish. The wait below then
        // gives them time to fade before the object is disabled.
        lHologramPS.Stop();

        yield return new WaitForSeconds(m_WaitingTimeFade);

        m_FXHologram.SetActive(false);
    }

    public bool IsLeadingToMissionId(int aMissionId)
    {
        return m_AccessibleMissionList.Contains(aMissionId);
    }
    /// <summary>
    /// Editor context-menu action. It rebuilds the list from scratch, and it needs each cube's
    /// m_MissionData to hold a MissionData.
    /// </summary>
    [ContextMenu("FillMissionIds")]
    void FillMissionIds()
    {
        m_AccessibleMissionList.Clear();
        foreach (CombatCube lCube in transform.GetComponentsInChildren<CombatCube>())
        {
            m_AccessibleMissionList.Add((lCube.m_MissionData.target as MissionData).MissionOrder);
        }
    }

}
