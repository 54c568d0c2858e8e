/*
 * Places an object at the vortex point and plays a dissolve sequence on it. Init fixes the height
 * at 0.2 and starts Appear, which raises the material's "_Dissolve" value from 0 towards 1 over
 * about a second. Appear then turns on the portal effect and starts Disappear, which lowers the
 * value back to 0. Disabling the component turns the portal effect off again.
 */
using UnityEngine;
using System.Collections;

public class ScurrierShamanHeal : MonoBehaviour {
  public GameObject m_PortalFX;
  public GameObject m_ToMove;
  public GameObject m_ToDissolve;

  public void Init(Vector3 aStartPos, Vector3 aVortexPos, CharacterController aTarget) {
    m_ToMove.transform.position = new Vector3(aVortexPos.x, 0.2f, aVortexPos.z);

    StartCoroutine("Appear");
  }

    IEnumerator Appear() {
        float progress = 0f;

        while (progress < 1f) {
            // Progress is raised before it is written, so the last value set can pass 1 slightly.
            // At 30 fps, for example, the 30th frame writes about 1.0 and stops the loop.
            progress += Time.deltaTime;
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);

            yield return null;
        }

        m_PortalFX.SetActive(true);
        // The fade-out starts only after the fade-in loop has ended, so the two never run at once.
        StartCoroutine("Disappear");
    }

    IEnumerator Disappear() {
        float progress = 1f;

        while (progress > 0f) {
            progress -= Time.deltaTime;
            m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", progress);

            yield return null;
        }
    }

    void OnDisable() {
    if (m_PortalFX != null)
        m_PortalFX.SetActive(false);
    }
}
