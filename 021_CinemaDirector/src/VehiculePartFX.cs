/*
 * Spawns one of three effect prefabs into each upgrade volume, replacing whatever was spawned
 * before. For the dissolve effect, it also runs a timed fade on its own renderer. Enabling
 * installs a fresh copy of m_MatDissolveMaster that carries the original material's _MainTex and
 * _MatCap. Update lowers _Dissolve from 1.5 to -0.5 over m_AnimDuration and then disables the
 * component. OnDisable puts the original material back and destroys the copy.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehiculePartFX : MonoBehaviour
{
    public GameObject m_FxDissolve;
    public GameObject m_FxGlowOrange;
    public GameObject m_FxGlowWhite;

    public List<GameObject> m_UpgradeVolumes;

    private List<GameObject> m_FX = new List<GameObject>();

    public float m_AnimDuration = 2f;

    private float m_StartTime;

    public Material m_MatDissolveMaster;
    public Material m_OriginialMat;
    private Material m_MatDissolve;

    public void SpawnFx(GameObject aFxPrefab)
    {
        foreach (var lVol in m_UpgradeVolumes)
        {
            GameObject lGo = (GameObject)Instantiate(aFxPrefab, lVol.transform.position, lVol.transform.rotation);
            lGo.transform.parent = lVol.transform;
            lGo.transform.localScale = Vector3.one;
            lGo.SetActive(true);
            m_FX.Add(lGo);
        }
    }

    /// <summary>
    /// Destroys every spawned effect and then empties the list, so the next spawn starts from zero.
    /// </summary>
    public void KillFX()
    {
        foreach (var lFx in m_FX)
        {
            Destroy(lFx);
        }
        m_FX.Clear();
    }

    public void PlayFXGlowOrange()
    {
        KillFX();
        SpawnFx(m_FxGlowOrange);
    }
    public void PlayFXGlowWhite()
    {
        KillFX();
        SpawnFx(m_FxGlowWhite);
    }
    public void PlayFXDissolve()
    {
        KillFX();
        SpawnFx(m_FxDissolve);
        // Enabling runs OnEnable, which restarts the timer and creates the dissolve material.
        this.enabled = true;
    }

    void OnDestroy()
    {
        KillFX();
    }

    void OnEnable()
    {
        m_StartTime = Time.time;
        m_MatDissolve = GameObject.Instantiate(m_MatDissolveMaster) as Material;
        m_MatDissolve.SetTexture("_MainTex", m_OriginialMat.GetTexture("_MainTex"));
        m_MatDissolve.SetTexture("_MatCap", m_OriginialMat.GetTexture("_MatCap"));

        // Assigned as sharedMaterial, because this copy already belongs to this component alone.
        this.GetComponent<Renderer>().sharedMaterial = m_MatDissolve;
    }

    void OnDisable()
    {
        this.GetComponent<Renderer>().sharedMaterial = m_OriginialMat;
        Destroy(m_MatDissolve);
    }

    void Update()
    {
        // Elapsed fraction of the run; for example, 1 second into the default 2 seconds gives 0.5.
        float lPercent = (Time.time - m_StartTime) / m_AnimDuration;

        if (lPercent >= 1f)
        {
            this.enabled = false;
        }

        // Lerp clamps its factor to 0..1, so 0.5 gives a dissolve of 0.5, and any later frame
        // stays at -0.5.
        float lDissolve = Mathf.Lerp(1.5f, -0.5f, lPercent);

        m_MatDissolve.SetFloat("_Dissolve", lDissolve);
    }
}
