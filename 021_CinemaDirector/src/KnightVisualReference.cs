/*
 * Holds the scene references a knight's visuals need (effect objects, attack collision samplers,
 * body-part renderers and bones) and makes sure a KnightVisualController sits on the same object.
 * It also fades the gems CraftingManager currently holds by writing their shaders' _Dissolve
 * value. GetEquipedGemObjects collects the gems, SetGemObjectDissolveProperty writes the value,
 * and the hide, show and dissolve-in calls choose an instant or animated value. WeaponPart and
 * ChestPart let an equipped renderer override the default one without losing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightVisualReference : CharacterVisualReference
{
    [Header("KNIGHT/MECH")]
    public GameObject m_SelectedFX;
    public SphereCollider m_CanAttackSphere;
    public CollisionSampler m_CanAttackCollision;
    public GameObject m_WeaponTrail;

    [SerializeField]
    public SkinnedMeshRenderer m_WeaponPart, m_WeaponPartLvl6, m_ShieldPart, m_HelmetPart, m_ShoulderTopPart, m_BasePart, m_ChestPart, m_ChestPartLvl6, m_ArmsPart;

    public Transform ChestTransform;
    public Transform ShieldBone;
    public Transform WeaponBone;
    public Transform HeadBone;
    public Transform RootBone;
    public Transform SpineBone;

    public CollisionSampler m_HitEnemiesCollision;
    public Transform SpecialEffectBone;
    [Header("KNIGHT ONLY")]
    public CollisionSampler m_ChargeHitEnemiesCollision;
    public Transform ChestBone;
    public Transform VisorBone;
    public List<Transform> m_GemParent;

    /// <summary>
    /// Overrides set through WeaponPart and ChestPart; null means fall back to the serialized
    /// default.
    /// </summary>
    private SkinnedMeshRenderer m_WeaponPartEquipped;
    private SkinnedMeshRenderer m_ChestPartEquipped;

    private const string DISSOLVE_PROPERTY = "_Dissolve";

    protected virtual void Awake()
    {
        // The controller is added only when missing, so an object that already carries one does
        // not get a second.
        if(gameObject.GetComponent<KnightVisualController>() == null)
        {
            gameObject.AddComponent<KnightVisualController>();
        }
    }

    protected override void OnDestroy()
    {
        m_SelectedFX = null;
        m_CanAttackSphere = null;
        m_CanAttackCollision = null;
        m_WeaponTrail = null;
        m_WeaponPart = null;
        m_WeaponPartLvl6 = null;
        m_ShieldPart = null;
        m_HelmetPart = null;
        m_ShoulderTopPart = null;
        m_BasePart = null;
        m_ChestPart = null;
        m_ChestPartLvl6 = null;
        m_ArmsPart = null;
        ChestTransform = null;
        ShieldBone = null;
        WeaponBone = null;
        HeadBone = null;
        RootBone = null;
        SpineBone = null;
        m_HitEnemiesCollision = null;
        SpecialEffectBone = null;
        m_ChargeHitEnemiesCollision = null;
        ChestBone = null;
        VisorBone = null;
        m_GemParent.Clear();
        m_WeaponPartEquipped = null;
        m_ChestPartEquipped = null;

        base.OnDestroy();
    }

    public void HideGemsUsingDissolveForCutscene()
    {
        // Uses the same -1 end that the dissolve-in coroutine starts from.
        SetGemObjectDissolveProperty(GetEquipedGemObjects(), -1.0f);
    }

    public void ShowGemsUsingDissolveForCutscene()
    {
        SetGemObjectDissolveProperty(GetEquipedGemObjects(), 1.0f);
    }

    public void DissolveGemsInForCutscene()
    {
        // Runs on the shared CoroutineManager rather than on this component; with no manager the
        // call does nothing and the gems keep their current value.
        if(CoroutineManager.IsInstantiated)
        {
            CoroutineManager.Instance.StartCoroutine(ResolveGemsForCutsceneCoroutine());
        }
    }

    IEnumerator ResolveGemsForCutsceneCoroutine()
    {
        // The gem list is read once, so gems that CraftingManager gains during the animation are
        // not faded.
        List<GemObject> gems = GetEquipedGemObjects();

        if(gems == null)
        {
            yield break;
        }

        var dissolve = -1.0f;
        // The value rises by each frame's deltaTime, so the -1 to 1 sweep takes about two seconds
        // of scaled time; at 60 fps that is roughly 120 steps of about 0.0167.
        while (dissolve<1.0f)
        {
            dissolve += Time.deltaTime;
            SetGemObjectDissolveProperty(gems, dissolve);
            yield return null;
        }
        // The last loop step can overshoot, e.g. 0.99 + 0.0167 = 1.0067, so the value is set back
        // to exactly 1.
        SetGemObjectDissolveProperty(gems, 1.0f);
    }

    private void SetGemObjectDissolveProperty(List<GemObject> gems, float aPropertyValue)
    {
        // GetEquipedGemObjects returns null both when there is no manager and when there are no
        // gems, so both cases stop here.
        if(gems == null)
        {
            return;
        }

        for (int i = 0; i < gems.Count; i++)
        {
            // Renderer.materials gives this renderer its own material instances, so the change
            // does not reach other renderers that share the same material asset.
            var gemMaterials = gems[i].m_Renderer.materials;
            for (int j = 0; j < gemMaterials.Length; j++)
            {
                // Materials whose shader lacks _Dissolve are skipped.
                if (gemMaterials[j].HasProperty(DISSOLVE_PROPERTY))
                {
                    gemMaterials[j].SetFloat(DISSOLVE_PROPERTY, aPropertyValue);
                }
            }
        }
    }

    private List<GemObject> GetEquipedGemObjects()
    {
        if(!CraftingManager.IsInstantiated)
        {
            return null;
        }

        var gemObjects = new List<GemObject>();
        // Empty slots and transforms without a GemObject are passed over, so the result can be
        // shorter than GemTransform.
        for (int i = 0; i < CraftingManager.Instance.GemTransform.Length; i++)
        {
            var gemTransform = CraftingManager.Instance.GemTransform[i];
            if(gemTransform == null)
            {
                continue;
            }

            var gemObject = gemTransform.GetComponent<GemObject>();
            if(gemObject != null)
            {
                gemObjects.Add(gemObject);
            }

        }
        // An empty result becomes null, so callers treat no gems the same as no CraftingManager.
        return (gemObjects.Count == 0) ? null : gemObjects;
    }

    /// <summary>
    /// Returns the equipped override when one is set, else the serialized m_WeaponPart; assigning
    /// null restores the default.
    /// </summary>
    public SkinnedMeshRenderer WeaponPart
    {
        get
        {
            if(m_WeaponPartEquipped != null)
            {
                return m_WeaponPartEquipped;
            }
            else
            {
                return m_WeaponPart;
            }
        }
        set
        {
            m_WeaponPartEquipped = value;
        }
    }

    /// <summary>
    /// Same override-with-fallback as WeaponPart, applied to the chest renderer and m_ChestPart.
    /// </summary>
    public SkinnedMeshRenderer ChestPart
    {
        get
        {
            if (m_ChestPartEquipped != null)
            {
                return m_ChestPartEquipped;
            }
            else
            {
                return m_ChestPart;
            }
        }
        set
        {
            m_ChestPartEquipped = value;
        }
    }

}
