/*
 * Plays a timed dissolve-and-glow effect on the parent object's renderer. Enabling snapshots each
 * material's glow, dissolve and fresnel values, applies fixed start values, and spawns the
 * gathering and glow prefabs in every upgrade volume. Update moves _Dissolve along m_AnimCurve and
 * spawns the main prefab once, when the delay fraction is reached. When the duration ends or the
 * component is disabled, StopEffect restores the snapshot, destroys the spawned objects and
 * disables the component. The parent must have a Renderer when this is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeFx : MonoBehaviour
{
    public string m_TargetAttachPointName;
    public string m_TargetVolumeAttachPointName;

    public GameObject m_FxPrefab;
    public GameObject m_FxPrefabGlow;
    public GameObject m_FxPrefabGathering;

    public List<GameObject> m_UpgradeVolumes;

    /// <summary>
    /// One snapshot of the five shader values for a single material slot.
    /// </summary>
    private struct UpgradeFxProperties
    {
        public Color m_Color;
        public float m_Dissolve;
        public float m_GlowThickness;
        public float m_FresnelPower;
        public float m_FresnelStrength;
    }

    private const string GLOW_COLOR = "_GlowColor";
    private const string DISSOLVE = "_Dissolve";
    private const string GLOW_THICKNESS = "_GlowThickness";
    private const string FRESNEL_POWER = "_FresnelPower";
    private const string FRESNEL_STRENGTH = "_FresnelStrength";
    private const float DISSOLVE_MIN = -0.5f;
    private const float DISSOLVE_MAX = 1.5f;

    public float m_AnimDuration = 5f;
    /// <summary>
    /// Starts at 0.25, peaks at 0.8 a quarter of the way in, and falls to 0. Through Lerp(-0.5,
    /// 1.5, v) = -0.5 + 2v, this gives dissolve values of 0.0, 1.1 and -0.5.
    /// </summary>
    public AnimationCurve m_AnimCurve = new AnimationCurve(
        new Keyframe(0f, 0.25f),
        new Keyframe(0.25f, 0.8f),
        new Keyframe(1f, 0f)
        );

    /// <summary>
    /// A fraction of m_AnimDuration; with the defaults, the main prefab spawns 0.24 × 5 = 1.2
    /// seconds in.
    /// </summary>
    [Range(0f, 1f)]
    public float m_FxSpawnDelay = 0.24f;

    private UpgradeFxProperties m_FxPropInitial = new UpgradeFxProperties();

    private List<UpgradeFxProperties> m_OldProperties;
    private float m_StartTime;
    private bool m_FxSpawned;
    private List<GameObject> m_SpawnedFX;

    /// <summary>
    /// The volumes serve only as spawn anchors, so their own renderers are hidden.
    /// </summary>
    private void Awake()
    {
        foreach (var volume in m_UpgradeVolumes)
        {
            volume.GetComponent<Renderer>().enabled = false;
        }
    }

    private void OnDisable()
    {
        StopEffect();
    }

    void OnEnable()
    {
        // The timer and the spawned list are reset on every enable, so re-enabling replays the
        // whole effect.
        m_StartTime = Time.time;
        m_SpawnedFX = new List<GameObject>();
        m_FxPropInitial.m_Color = Color.white;
        m_FxPropInitial.m_Dissolve = -0.5f;
        m_FxPropInitial.m_GlowThickness = 20f;
        m_FxPropInitial.m_FresnelPower = 0f;
        m_FxPropInitial.m_FresnelStrength = 1f;

        // The current values are read before SetValues overwrites them, so StopEffect can restore
        // them.
        Renderer modelRenderer = transform.parent.GetComponent<Renderer>();
        SetOldProperties(modelRenderer);

        for (int i = 0; i < modelRenderer.materials.Length; i++)
        {
            SetValues(m_FxPropInitial, i);
        }

        SpawnFx(m_FxPrefabGathering, false);
        SpawnFx(m_FxPrefabGlow, true);
    }

    public void SetOldProperties(Renderer aRenderer)
    {
        m_OldProperties = new List<UpgradeFxProperties>();

        if (aRenderer != null)
        {
            for (int i = 0; i < aRenderer.materials.Length; i++)
            {
                UpgradeFxProperties lPrps = new UpgradeFxProperties();
                lPrps.m_Color = aRenderer.materials[i].GetColor(GLOW_COLOR);
                lPrps.m_Dissolve = aRenderer.materials[i].GetFloat(DISSOLVE);
                lPrps.m_FresnelPower = aRenderer.materials[i].GetFloat(FRESNEL_POWER);
                lPrps.m_FresnelStrength = aRenderer.materials[i].GetFloat(FRESNEL_STRENGTH);
                lPrps.m_GlowThickness = aRenderer.materials[i].GetFloat(GLOW_THICKNESS);
                m_OldProperties.Add(lPrps);
            }
        }
    }

    void Update()
    {
        // Fraction of the run elapsed; for example, 2.5 seconds into a 5-second run gives 0.5.
        float lPercent = (Time.time - m_StartTime) / m_AnimDuration;
        // m_FxSpawned limits this to one spawn per run, and StopEffect clears it.
        if (lPercent >= m_FxSpawnDelay && !m_FxSpawned)
        {
            SpawnFx(m_FxPrefab, true);
            m_FxSpawned = true;
        }

        // Once the run completes, the snapshot is restored instead of applying the curve's final
        // value.
        if (lPercent >= 1f)
        {
            StopEffect();
        }
        else
        {
            Renderer modelRenderer = transform.parent.GetComponent<Renderer>();

            if (modelRenderer != null)
            {
                for (int i = 0; i < modelRenderer.materials.Length; i++)
                {
                    // Every material slot gets the same dissolve value for this frame.
                    float dissolve = Mathf.Lerp(DISSOLVE_MIN, DISSOLVE_MAX, m_AnimCurve.Evaluate(lPercent));
                    modelRenderer.materials[i].SetFloat(DISSOLVE, dissolve);
                }
            }
        }
    }

    void StopEffect()
    {
        Renderer modelRenderer = transform.parent.GetComponent<Renderer>();

        if (modelRenderer)
        {
            for (int i = 0; i < modelRenderer.materials.Length; i++)
            {
                // Slots beyond the snapshot count are left as they are.
                if (m_OldProperties.Count > i)
                {
                    SetValues(m_OldProperties[i], i);
                }
            }
        }

        for (int i = 0; i < m_SpawnedFX.Count; i++)
        {
            if (m_SpawnedFX[i] != null)
            {
                Destroy(m_SpawnedFX[i]);
                m_SpawnedFX[i] = null;
            }
        }

        // Setting enabled to false runs OnDisable, which calls StopEffect once more. By then the
        // spawned entries are null and the component is already disabled, so the chain stops
        // there.
        this.enabled = false;
        m_FxSpawned = false;
    }

    /// <summary>
    /// aIndex must be a valid slot in the parent renderer's materials. Nothing is written if that
    /// renderer is gone.
    /// </summary>
    void SetValues(UpgradeFxProperties aFxProperties, int aIndex)
    {
        Renderer lModelRenderer = transform.parent.GetComponent<Renderer>();

        if (!lModelRenderer)
            return;

        lModelRenderer.materials[aIndex].SetColor(GLOW_COLOR, aFxProperties.m_Color);
        lModelRenderer.materials[aIndex].SetFloat(DISSOLVE, aFxProperties.m_Dissolve);
        lModelRenderer.materials[aIndex].SetFloat(GLOW_THICKNESS, aFxProperties.m_GlowThickness);
        lModelRenderer.materials[aIndex].SetFloat(FRESNEL_POWER, aFxProperties.m_FresnelPower);
        lModelRenderer.materials[aIndex].SetFloat(FRESNEL_STRENGTH, aFxProperties.m_FresnelStrength);
    }


    /// <summary>
    /// Assigning transform.parent keeps the world scale. When aScaleToParent is set, the scale
    /// reset makes the instance take on the volume's size instead.
    /// </summary>
    private void SpawnFx(GameObject aGameObject, bool aScaleToParent)
    {
        foreach (var volume in m_UpgradeVolumes)
        {
            GameObject lGo = (GameObject)Instantiate(aGameObject, volume.transform.position, volume.transform.rotation);
            lGo.transform.parent = volume.transform;
            if (aScaleToParent)
            {
                lGo.transform.localScale = Vector3.one;
            }
            lGo.SetActive(true);
            m_SpawnedFX.Add(lGo);
        }
    }
}
