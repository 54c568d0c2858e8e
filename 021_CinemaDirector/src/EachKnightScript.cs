/*
 * Drives one summoned knight hologram from its appearance to its exit. Init places the object on a
 * ring around the caster and copies speeds from the power data. PlayKnightAnim must come after
 * Init, since it uses the stored art and target. PlayKnightAnim shows the hologram with portal and
 * trail effects and starts MoveToPlayer, which flies the hologram to the caster. MoveToPlayer then
 * hands off to RiseUp, which lifts the hologram away for a set time before returning the trail to
 * its pool and hiding it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class EachKnightScript : MonoBehaviour
{
	public GameObject m_Hologarme;
    GameObject m_Target;

    PlayingFX m_PortalFX;
    PlayingFX m_TrailFX;
    PlayingFX m_RiseTrailFX;

    KnightAnim m_Art;
    float m_MoveToSpeed;
    float m_RiseUpSpeed;

    float m_FadeOutTimer;
    float m_RiseDuration;

    public void Init(KnightAnim aArt, OrderOfTheKnightsCodePower aPower, int aIndex)
    {
		transform.position = aPower.Caster.transform.position;
		transform.rotation = aPower.Caster.transform.rotation;
		// 360 / 5 is integer math, so each index adds 72 degrees around the caster's up axis; for
		// example, index 2 sits at 144 degrees.
		transform.RotateAround(aPower.Caster.transform.position, aPower.Caster.transform.up, 360 / 5 * aIndex);
        
		transform.Translate (transform.forward * 5f);
		transform.Translate (transform.up * 5f);

		// Facing the caster after the offsets makes the portal effect, which spawns along
		// transform.forward, point back toward the caster.
		transform.LookAt (aPower.Caster.transform.position);

        m_Art = aArt;

        m_Target = aPower.Caster.gameObject;
        // The hologram restarts at this object's origin, so each run begins at the ring position
        // set above.
        m_Hologarme.transform.localPosition = Vector3.zero;

        // RiseUp only counts this timer up, so this reset in Init is what lets a later rise run
        // its full duration.
        m_FadeOutTimer = 0;
        m_MoveToSpeed = aPower.TypedPowerData.m_MoveToSpeed;
        m_RiseUpSpeed = aPower.TypedPowerData.m_RiseSpeed;
        m_RiseDuration = aPower.TypedPowerData.m_RiseDuration;
    }

    public void PlayKnightAnim()
    {
		MonoSingleton<AudioManager>.Instance.PlaySound("Character_Appear", 1f, 0f, 0f);
		m_Hologarme.SetActive(true);
        m_PortalFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.Portal, transform.position, transform.forward, 4f, "Power", 2f, false, false);
		m_PortalFX.transform.SetParent (this.transform);

        m_TrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.Trail, m_Hologarme.transform.position, Vector3.forward, 0, "Power", -1, false, false);
        // Turning the object off and on again reruns its disable and enable handlers, so the
        // pooled trail restarts at its new position.
        m_TrailFX.gameObject.SetActive(false);
        m_TrailFX.gameObject.SetActive(true);
        m_TrailFX.transform.SetParent(m_Hologarme.transform);

        StartCoroutine(MoveToPlayer());
    }

    bool ArrivedDestination()
    {
        // MoveTowards never overshoots, so the hologram closes on the caster and falls inside this
        // 0.2 unit radius even while the caster moves. The exception is a caster that moves faster
        // than m_MoveToSpeed.
        return Vector3.Distance(m_Hologarme.transform.position, m_Target.transform.position) < .2f;
    }

    IEnumerator MoveToPlayer()
    {
        while (!ArrivedDestination())
        {
            m_Hologarme.transform.position = Vector3.MoveTowards(m_Hologarme.transform.position, m_Target.transform.position, m_MoveToSpeed * Time.deltaTime);
            yield return null;
        }
		MonoSingleton<AudioManager>.Instance.PlaySound("Character_Exit", 1f, 0f, 0f);
        StartCoroutine(RiseUp());
    }

    IEnumerator RiseUp()
    {
        m_RiseTrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Art.RiseTrail, m_Hologarme.transform.position, Vector3.forward, 0, "Power", -1, false, false);
        m_RiseTrailFX.transform.SetParent(m_Hologarme.transform);
        m_RiseTrailFX.gameObject.SetActive(false);
        m_RiseTrailFX.gameObject.SetActive(true);

        while (m_FadeOutTimer < m_RiseDuration)
        {
            m_FadeOutTimer += Time.deltaTime;
            // The hologram heads toward the fixed world point (0, 1000, 0), not straight up from
            // where it is. With speed 10 and a 1 second duration it travels 10 units.
            m_Hologarme.transform.position = Vector3.MoveTowards(m_Hologarme.transform.position, Vector3.up * 1000, m_RiseUpSpeed * Time.deltaTime);
            yield return null;
        }

        if (m_TrailFX != null) { m_TrailFX.AddToPool(); m_TrailFX = null; }
        m_Hologarme.SetActive(false);
    }
}
