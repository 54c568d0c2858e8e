/*
 * Drives a mech's on-screen look on top of KnightVisualController: it swaps textures on the
 * shield, equipment and helmet meshes found through the MechVisualReference component, and
 * animates the shield colour. InitVisualController must run first, because it applies the power
 * textures and builds the shield FX renderer that ChangeShieldColor and RevertShieldColor use.
 * ChangeShieldColor starts the ShieldGlow coroutine, which keeps rewriting alpha and emission on
 * the shield's instance material until its duration ends or RevertShieldColor stops it. Equipment
 * visuals follow progression data: texture loads run as coroutines on CoroutineManager.Instance,
 * load a main and an emissive texture, set them on material 0 and then dispose the load handles.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class MechVisualController : KnightVisualController
{
    /// <summary>
    /// When true, the three powers below choose the shield textures instead of the scan powers held
    /// by ComboPowerManager.
    /// </summary>
    public bool m_OverrideComboPowerTextures = false;
    public EPower m_Shield1OverriddenComboPower = EPower.NONE;
    public EPower m_Shield2OverriddenComboPower = EPower.NONE;
    public EPower m_Shield3OverriddenComboPower = EPower.NONE;

    private MechVisualReference m_MechVisualReference = null;

    /// <summary>
    /// Built from m_ShieldPart and index 0 in InitVisualController, and null until then.
    /// </summary>
    private FxRendererIndex m_ShieldFXRenderer = null;
    /// <summary>
    /// Colour last requested by ChangeShieldColor; ShieldGlow only rewrites its alpha, so the RGB
    /// stays as requested.
    /// </summary>
    private Color m_CurrentColor = Color.white;
    private const string EMISSION_MATERIAL_PROPERTY_NAME = "_EmissionIntensity";
    private const string EMISSION_COLOR_NAME = "_EmissionColor2";
    private const float MIN_ALPHA = 0.5f;
    private const float MAX_ALPHA = 1f;
    /// <summary>
    /// Phase rate of the glow; ShieldGlow resets it to 0 and raises it by m_BlinkSpeed per second,
    /// so the blinking speeds up the longer it runs.
    /// </summary>
    private float m_GlowSpeed = 0f;
    private float m_BlinkSpeed = 0f;
    /// <summary>
    /// Handle of the running ShieldGlow, kept so RevertShieldColor can stop it; null when none was
    /// started or after a revert.
    /// </summary>
    private Coroutine m_ShieldGlowCoroutine = null;

    public override void InitVisualController(EKnightType aKnightType)
	{
        base.InitVisualController(aKnightType);

        SetupShieldPowerTextures();

        //shield renderer stuff
        m_ShieldFXRenderer = new FxRendererIndex(MechVisualRef.m_ShieldPart, 0);
    }

    private void SetupShieldPowerTextures()
    {
        // With the override off, textures change only if the first scan power is set; when
        // m_ScanPower1 is NONE the shield keeps its current textures even if the other two are
        // set.
        if (m_OverrideComboPowerTextures)
        {
            ChangeShieldTexture(PowerUtil.GetPowerShieldTexture(m_Shield1OverriddenComboPower), PowerUtil.GetPowerShieldTexture(m_Shield2OverriddenComboPower), PowerUtil.GetPowerShieldTexture(m_Shield3OverriddenComboPower));
        }
        else if (ComboPowerManager.Instance.m_ScanPower1 != EPower.NONE)
        {
            ChangeShieldTexture(PowerUtil.GetPowerShieldTexture(ComboPowerManager.Instance.m_ScanPower1), PowerUtil.GetPowerShieldTexture(ComboPowerManager.Instance.m_ScanPower2), PowerUtil.GetPowerShieldTexture(ComboPowerManager.Instance.m_ScanPower3));
        }
    }

    public void ChangeShieldTexture(Texture2D aNewTexture1, Texture2D aNewTexture2, Texture2D aNewTexture3)
    {
        // Renderer.materials hands this renderer its own material instances, so these textures do
        // not touch the shared material asset.
        MechVisualRef.m_Power1ShieldPart.materials[0].mainTexture = aNewTexture1;
        MechVisualRef.m_Power2ShieldPart.materials[0].mainTexture = aNewTexture2;
        MechVisualRef.m_Power3ShieldPart.materials[0].mainTexture = aNewTexture3;
    }

    public void ChangeShieldColor(Color aWantedColor, float aDuration)
    {
        m_ShieldFXRenderer.AssignWithInstantiateSelf();
        
        m_CurrentColor = aWantedColor;
        m_ShieldFXRenderer.GetInstanceMaterial().color = m_CurrentColor;
        m_ShieldFXRenderer.GetInstanceMaterial().SetColor(EMISSION_COLOR_NAME, aWantedColor);
        // The glow animates alpha and emission from this colour for aDuration seconds and then
        // leaves the last values in place.
        m_ShieldGlowCoroutine = StartCoroutine(ShieldGlow(aDuration, aWantedColor));
    }

    public void RevertShieldColor()
    {
        // Stopping the glow first keeps it from writing alpha onto the material after it has been
        // reverted and set back to white.
        if (m_ShieldGlowCoroutine != null)
        {
            StopCoroutine(m_ShieldGlowCoroutine);
            m_ShieldGlowCoroutine = null;
        }

        m_ShieldFXRenderer.RevertMaterial();
        m_ShieldFXRenderer.GetInstanceMaterial().color = Color.white;
    }

    /// <summary>
    /// Slot pairing here is Armor to chest, Helmet to arms, ShoulderPads to weapon and anything
    /// else to base; GetTextureListForEquipmentSlot uses the same pairing, so the two switches have
    /// to change together.
    /// </summary>
    protected override SkinnedMeshRenderer GetSkinnedMeshRendererByEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        SkinnedMeshRenderer usedEquipmentMesh = null;

        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                usedEquipmentMesh = MechVisualRef.ChestPart;
                break;
            case EBlueprintEquipmentSlotType.Helmet:
                usedEquipmentMesh = MechVisualRef.m_ArmsPart;
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                usedEquipmentMesh = MechVisualRef.WeaponPart;
                break;
            case EBlueprintEquipmentSlotType.Weapon:
            default:
                usedEquipmentMesh = MechVisualRef.m_BasePart;
                break;
        }

        return usedEquipmentMesh;
    }

    protected override EquipmentTextureInfo[] GetTextureListForEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        EquipmentTextureInfo[] usedTextureList = null;

        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                usedTextureList = EKnightMap.GetMechData(m_KnightType).m_ChestTextures;
                break;
            case EBlueprintEquipmentSlotType.Helmet:
                usedTextureList = EKnightMap.GetMechData(m_KnightType).m_ArmTextures;
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                usedTextureList = EKnightMap.GetMechData(m_KnightType).m_WeaponTextures;
                break;
            case EBlueprintEquipmentSlotType.Weapon:
            default:
                usedTextureList = EKnightMap.GetMechData(m_KnightType).m_BaseTextures;
                break;
        }

        return usedTextureList;
    }

    private IEnumerator ShieldGlow(float aDuration, Color aColor)
    {
        float timer = 0f;

        MechData mechData = GetComponent<MechController>().GetMechData();

        // Resetting both speeds makes every glow start from the same point: at timer 0 the cosine
        // is 1, so alpha starts at 1.
        m_GlowSpeed = 0f;
        m_BlinkSpeed = 10f;

        while (timer < aDuration)
        {
            m_GlowSpeed += Time.deltaTime * m_BlinkSpeed;

            // Maps the cosine into the alpha range: centre (0.5 + 1) * 0.5 = 0.75, amplitude (1 -
            // 0.5) * 0.5 = 0.25, so alpha swings between 0.5 and 1. Since m_GlowSpeed grows by
            // about 10 per second, after one second the phase is roughly 1 * 10 = 10 radians and
            // the blinks keep getting faster.
            float colorChange = (MIN_ALPHA + MAX_ALPHA) * 0.5f + Mathf.Cos(timer * m_GlowSpeed) * (MAX_ALPHA - MIN_ALPHA) * 0.5f;

            m_CurrentColor.a = colorChange;
            m_ShieldFXRenderer.GetInstanceMaterial().color = m_CurrentColor;
            // Emission intensity follows the alpha, so the shield brightens and dims together with
            // its opacity.
            m_ShieldFXRenderer.GetInstanceMaterial().SetFloat(EMISSION_MATERIAL_PROPERTY_NAME, m_CurrentColor.a);

            timer += Time.deltaTime;

            yield return null;
        }
    }

    protected override IEnumerator UpgradeEquipment(EBlueprintEquipmentSlotType aEquipment, KnightEquipmentProgressionData aProgressionData)
    {
        // The flag stays true through the one-second wait and the FX and is cleared only at the
        // end.
        m_UpgradingKnight = true;

        this.ActivateUpgradeFX(aEquipment);

        yield return new WaitForSeconds(1f);

        // Progression level minus one is the tier index, which SetVisualForEquipmentSlot caps at
        // 3.
        this.SetVisualForEquipmentSlot(aProgressionData.Level - 1, aEquipment);

        // Waits until this slot's upgrade FX, indexed by the slot's enum value, turns itself off;
        // without an FX handler the flag clears at once. The texture load runs as its own
        // coroutine and may still be in progress either way.
        if (m_FxHandler != null)
        {
            while (m_FxHandler.m_UpgradeFXs[(int)aEquipment].enabled)
            {
                yield return null;
            }
        }

        m_UpgradingKnight = false;
    }

    public override void SetVisualFromProgression(bool aIsGoldenMech = false)
    {
        base.SetVisualFromProgression(aIsGoldenMech);

        // When ProgressionManager has not been created, only the base visuals are applied.
        if (ProgressionManager.IsInstantiated)
        {
            if (aIsGoldenMech)
            {
                // A golden mech only swaps its helmet, to the golden Clay helm, whatever
                // m_KnightType is.
                CoroutineManager.Instance.StartCoroutine(LoadGoldenClayHelmet());
            }
            else
            {
                // m_KnightType holds a mech type here, so it is mapped to its knight type before
                // progression is looked up.
                EKnightType knightType = MechUtil.GetKnightTypeByMechType(m_KnightType);
                KnightEquipmentProgression knightProgression = ProgressionManager.Instance.EquipmentProgression.GetKnightProgression(knightType);
                KnightEquipmentProgressionData[] allProgressionData = knightProgression.ProgressionByEquipmentSlot;

                // Progression is indexed by the slot's enum value; for example a helmet at level 3
                // loads tier 2.
                CoroutineManager.Instance.StartCoroutine(LoadVisualResourceForKnight(allProgressionData[(int)EBlueprintEquipmentSlotType.Helmet].Level - 1, EBlueprintEquipmentSlotType.Helmet));

                // Only Clay also gets armor and shoulder-pad textures, and those are applied only
                // when the visual reference is an AxlMechVisualReference.
                if (knightType == EKnightType.Clay)
                {
                    CoroutineManager.Instance.StartCoroutine(LoadVisualResourceForKnight(allProgressionData[(int)EBlueprintEquipmentSlotType.Armor].Level - 1, EBlueprintEquipmentSlotType.Armor));
                    CoroutineManager.Instance.StartCoroutine(LoadVisualResourceForKnight(allProgressionData[(int)EBlueprintEquipmentSlotType.ShoulderPads].Level - 1, EBlueprintEquipmentSlotType.ShoulderPads));
                }
            }
        }

    }

    protected override void SetVisualForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot, bool aIsKnightUpgrade = false, bool aIslevelForced = false)
    {
        // Unless forced, the tier is capped at 3: an unlocked tier of 5 loads tier 3, while a
        // forced 5 stays 5.
        int usedTier = aIslevelForced ? aUnlockedTier : Mathf.Min(aUnlockedTier, 3);
        CoroutineManager.Instance.StartCoroutine(LoadTextureForEquipmentSlot(usedTier, aEquipmentSlot));
    }

    private IEnumerator LoadGoldenClayHelmet()
    {
        // The cast to ClayData throws if the Clay entry of EKnightMap is another type; the helm
        // comes from there regardless of this mech's own type.
        EquipmentTextureInfo usedTextureForEquipmentSlot = ((ClayData)EKnightMap.GetKnightData(EKnightType.Clay)).m_GoldenClayHelm;
        yield return usedTextureForEquipmentSlot.m_TextureMain.Load();

        yield return usedTextureForEquipmentSlot.m_TextureEmissive.Load();

        // Both loads have finished at this point, so the targets read below are the loaded
        // textures.
        SkinnedMeshRenderer equipmentMesh = MechVisualRef.m_HelmetPart;

        if (equipmentMesh != null)
        {
            Texture texture = usedTextureForEquipmentSlot.m_TextureMain.target as Texture;
            equipmentMesh.materials[0].SetTexture("_MainTex", texture);

            Texture emiTexture = usedTextureForEquipmentSlot.m_TextureEmissive.target as Texture;
            equipmentMesh.materials[0].SetTexture("_EmissionMap", emiTexture);

            // Remove the dissolve
            for (int matNum = 0; matNum < equipmentMesh.materials.Length; matNum++)
            {
                if (equipmentMesh.materials[matNum].HasProperty("_Dissolve"))
                {
                    equipmentMesh.materials[matNum].SetFloat("_Dissolve", -0.5f);
                }
            }
        }

        // The load handles are disposed after the textures are set, and also when there is no
        // helmet mesh.
        usedTextureForEquipmentSlot.m_TextureMain.Dispose();
        usedTextureForEquipmentSlot.m_TextureEmissive.Dispose();
    }

    private IEnumerator LoadVisualResourceForKnight(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        // Tier is capped at 5: a level 8 part passes 7 and loads index 5. This cap is higher than
        // the one in SetVisualForEquipmentSlot.
        int usedTier = Mathf.Min(aUnlockedTier, 5);

        EKnightType knightType = MechUtil.GetKnightTypeByMechType(m_KnightType);

        AxlMechVisualReference axlVisualRef = MechVisualRef as AxlMechVisualReference;

        EquipmentTextureInfo usedTextureForEquipmentSlot = null;
        // Armor reads the knight's base textures and ShoulderPads its chest textures; any other
        // slot, Weapon included, leaves this null.
        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                usedTextureForEquipmentSlot = EKnightMap.GetKnightData(knightType).m_BaseTextures[usedTier];
                break;
            case EBlueprintEquipmentSlotType.Helmet:
                usedTextureForEquipmentSlot = EKnightMap.GetKnightData(knightType).m_HelmetTextures[usedTier];
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                usedTextureForEquipmentSlot = EKnightMap.GetKnightData(knightType).m_ChestTextures[usedTier];
                break;
        }

        // Returns before loading anything when the slot has no texture entry.
        if (usedTextureForEquipmentSlot == null)
        {
            yield break;
        }

        yield return usedTextureForEquipmentSlot.m_TextureMain.Load();

        yield return usedTextureForEquipmentSlot.m_TextureEmissive.Load();

        SkinnedMeshRenderer equipmentMesh = null;
        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                // Armor and ShoulderPads target parts that exist only on an
                // AxlMechVisualReference; on other references the textures are loaded and disposed
                // without being applied.
                if (axlVisualRef != null)
                {
                    equipmentMesh = axlVisualRef.m_AxlBasePart;
                }

                break;
            case EBlueprintEquipmentSlotType.Helmet:
                equipmentMesh = MechVisualRef.m_HelmetPart;
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                if (axlVisualRef != null)
                {
                    equipmentMesh = axlVisualRef.m_AxlChestPart;
                }

                break;
        }

        if (equipmentMesh != null)
        {
            Texture texture = usedTextureForEquipmentSlot.m_TextureMain.target as Texture;
            equipmentMesh.materials[0].SetTexture("_MainTex", texture);

            Texture emiTexture = usedTextureForEquipmentSlot.m_TextureEmissive.target as Texture;
            equipmentMesh.materials[0].SetTexture("_EmissionMap", emiTexture);

            // Remove the dissolve
            for (int matNum = 0; matNum < equipmentMesh.materials.Length; matNum++)
            {
                if (equipmentMesh.materials[matNum].HasProperty("_Dissolve"))
                {
                    equipmentMesh.materials[matNum].SetFloat("_Dissolve", -0.5f);
                }
            }
        }

        usedTextureForEquipmentSlot.m_TextureMain.Dispose();
        usedTextureForEquipmentSlot.m_TextureEmissive.Dispose();
    }

    private MechVisualReference MechVisualRef
    {
        get
        {
            // Caches the component on first use; Unity's overloaded null check also makes it fetch
            // the component again if the cached one was destroyed.
            if (m_MechVisualReference == null)
            {
                m_MechVisualReference = gameObject.GetComponent<MechVisualReference>();
            }

            return m_MechVisualReference;
        }
    }
}
