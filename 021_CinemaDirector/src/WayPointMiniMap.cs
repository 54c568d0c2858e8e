/*
 * Shows one minimap waypoint according to its zone's progression. SetInteractability is the entry
 * point: it shows the locked or unlocked icon and plays the intro animation. It hides the button
 * and stops the bounce tween while the waypoint sits within 0.15 world units of the Fortrex icon.
 * It makes the button interactable first, and a locked zone then turns interactability and the
 * bounce back off.
 */
using UnityEngine;

using BelmeZa;
using UnityEngine.UI;

public class WayPointMiniMap : MonoBehaviour 
{
    private const string IN_ANIM = "In";
    /// <summary>
    /// Compared against the world-space distance between the two icon transforms, so the threshold
    /// depends on the minimap's scale.
    /// </summary>
    private float DISTANCE_MAXIMUM_FOR_ACTIVATION = 0.15f;

    public	EZone		m_Zone;
    public	GameObject	m_FortrexIcon;
    public	GameObject	m_UnlockedIcon;
    public	GameObject	m_LockedIcon;
    public	Animator	m_Animator;
    public	ButtonIgloo m_Button;
    public	Vector3		m_RealPositionInWorldMap;	// In Worldmap
    public	TweenPosition m_BounceTween;

    public void SetInteractability() 
    {
        SetVisual(IsZoneUnlocked);
        m_Button.gameObject.SetActive(IsCloseOfFortrexIcon() == false);
        m_BounceTween.enabled = IsCloseOfFortrexIcon() == false;
        // Reset here so a zone unlocked since the last call regains a clickable button, because
        // only the locked branch below ever clears it.
        m_Button.interactable = true;

        if(IsZoneUnlocked == false) 
        {
            SetButtonNonInteractable();				
        }
    }

    private void SetButtonNonInteractable() 
    {
        m_BounceTween.enabled = false;

        ButtonIgloo btn = m_Button.gameObject.GetComponent<ButtonIgloo>();
        if(btn != null) 
        {
            btn.interactable = false;	
        }
    }

    private void SetVisual(bool isZoneUnlocked) 
    {
        m_UnlockedIcon.SetActive(isZoneUnlocked);
        m_LockedIcon.SetActive(isZoneUnlocked == false);
        m_Animator.SetTrigger(IN_ANIM);
    }

    public bool IsCloseOfFortrexIcon() 
    {
        float dist = Vector3.Distance(m_FortrexIcon.transform.position, this.transform.position);
        return dist < DISTANCE_MAXIMUM_FOR_ACTIVATION;
    }

    public bool IsZoneUnlocked
    {
        get
        {
            return MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(m_Zone);
        }
    }
}
