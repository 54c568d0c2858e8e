/*
 * Shows a knight's equipment tiers by swapping meshes, materials and textures on the parts held by
 * the KnightVisualReference on the same object. InitVisualController (or OnEnable through
 * m_AutoUpdateKnight) reads the knight's progression, and SetVisualFromProgression starts one
 * loading coroutine per slot: a material step, then a texture step that marks the slot ready. A
 * wait coroutine raises OnAllPartsReady once four slots are ready. Equipment upgrade events from
 * the progression manager play a timed animator and FX sequence, then reapply the upgraded slot.
 * Loading runs on the shared CoroutineManager, so it keeps going while this object is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.CommonInterface.RData;
using UnityEngine;

public class KnightVisualController : MonoBehaviour
{
	/// <summary>
	/// When true, the first successful InitVisualController subscribes to equipment upgrade events,
	/// and OnDestroy unsubscribes.
	/// </summary>
	public bool m_EnableAutoRefresh = true;
	/// <summary>
	/// None means OnEnable skips initialization and only raises OnVisualEnable.
	/// </summary>
	public EKnightType m_AutoUpdateKnight = EKnightType.None;

	public Action OnVisualEnable;

	/// <summary>
	/// Raised after each slot's textures are applied, so one refresh can raise it up to four times.
	/// </summary>
	public Action<EKnightType> KnightTextureIsReady;

	protected EKnightType m_KnightType;

	/// <summary>
	/// Slots whose texture step has finished since the last refresh, with no duplicates.
	/// SetVisualFromProgression clears it, and a count of 4 counts as all parts ready.
	/// </summary>
	private List<EBlueprintEquipmentSlotType> m_ReadyEquipementSlots = new List<EBlueprintEquipmentSlotType>();

	/// <summary>
	/// Set only by SetUpgradeFX. Every FX call checks it for null first.
	/// </summary>
	protected KnightUpgradeFXHandler m_FxHandler;

	/// <summary>
	/// True from the start of UpgradeEquipment until its final ArmorGet wait ends.
	/// </summary>
	protected bool m_UpgradingKnight;

	private const string ARMORSWITCH_TRIGGER = "ArmorSwitch";

	private const float ARMORSWITCH_DURATION = 1f;

	private const string ARMORGET_TRIGGER = "ArmorGet";

	private const float ARMORGET_DURATION = 4f;

	/// <summary>
	/// Shield texture captured during init, before any change, so ChangeShieldTextureBackToDefault
	/// can restore it.
	/// </summary>
	private Texture m_ShieldDefaultTexture;

	private KnightVisualReference m_KnightVisualReference;

	/// <summary>
	/// Makes sure the upgrade event is subscribed to only once, even if InitVisualController runs
	/// again on every enable.
	/// </summary>
	private bool m_IsInitialized;

	public event Action<KnightVisualController> OnAllPartsReady;

	public bool UpgradingKnight
	{
		get
		{
			return m_UpgradingKnight;
		}
	}

	public List<EBlueprintEquipmentSlotType> ReadyEquipementSlots
	{
		get
		{
			return m_ReadyEquipementSlots;
		}
	}

	private void OnEnable()
	{
		if (m_AutoUpdateKnight != EKnightType.None)
		{
			InitVisualController(m_AutoUpdateKnight);
			// Only the knight the player currently controls gets its gem parents passed to the
			// crafting manager.
			KnightController controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			if (controlledKnight != null && controlledKnight.GetKnightType() == m_AutoUpdateKnight)
			{
				MonoSingleton<CraftingManager>.Instance.SetGemParent(m_KnightVisualReference.m_GemParent);
			}
		}
		if (OnVisualEnable != null)
		{
			OnVisualEnable();
		}
	}

	public virtual void InitVisualController(EKnightType aKnightType)
	{
		m_KnightType = aKnightType;
		m_KnightVisualReference = base.gameObject.GetComponent<KnightVisualReference>();
		m_UpgradingKnight = false;
		// Locked knights, or a scene without a ProgressionManager, leave the visuals untouched.
		if (MonoSingleton<ProgressionManager>.IsInstantiated && MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(m_KnightType))
		{
			if (m_KnightVisualReference.m_ShieldPart != null && m_KnightVisualReference.m_ShieldPart.materials.Length > 1)
			{
				// Material 1 holds the shield texture that the shield texture methods replace and
				// restore.
				m_ShieldDefaultTexture = m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture;
			}
			if (m_EnableAutoRefresh && !m_IsInitialized)
			{
				m_IsInitialized = true;
				MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete += OnKnightEquipmentUpgradeCompleted;
			}
			// The arena's golden flag only matters for ClayMech, as SetVisualFromProgression
			// checks.
			SetVisualFromProgression(MonoSingleton<ProgressionManager>.Instance.ArenaProgression.m_GoldenClayMechEnabled);
		}
	}

	/// <summary>
	/// Polls once per frame. A slot whose texture info is null never reaches the ready list, so the
	/// wait continues.
	/// </summary>
	private IEnumerator WaitUntilAllPartsAreReady()
	{
		while (ReadyEquipementSlots.Count < 4)
		{
			yield return null;
		}
		if (this.OnAllPartsReady != null)
		{
			this.OnAllPartsReady(this);
		}
	}

	public void SetKnightActive(bool aActive)
	{
		if (!aActive && m_FxHandler != null)
		{
			foreach (UpgradeFx upgradeFx in m_FxHandler.m_UpgradeFXs)
			{
				if (upgradeFx.enabled)
				{
					upgradeFx.enabled = false;
				}
			}
		}
		base.gameObject.SetActive(aActive);
	}

	public virtual void SetVisualFromProgression(bool aIsGoldenMech = false)
	{
		if (MonoSingleton<ProgressionManager>.IsInstantiated)
		{
			KnightEquipmentProgression knightProgression = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetKnightProgression(m_KnightType);
			// A locked knight is shown with a fresh default progression rather than its stored
			// one.
			if (!MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(m_KnightType))
			{
				knightProgression = new KnightEquipmentProgression();
			}
			KnightEquipmentProgressionData[] progressionByEquipmentSlot = knightProgression.ProgressionByEquipmentSlot;
			// Clearing the list here makes the wait below count only slots loaded by this refresh.
			m_ReadyEquipementSlots.Clear();
			if (aIsGoldenMech && m_KnightType == EKnightType.ClayMech)
			{
				// A forced tier of 4 bypasses clamping but stays below 5, so the golden look uses
				// the regular meshes with tier 4 textures on every slot.
				SetVisualForEquipmentSlot(4, EBlueprintEquipmentSlotType.Helmet, false, true);
				SetVisualForEquipmentSlot(4, EBlueprintEquipmentSlotType.ShoulderPads, false, true);
				SetVisualForEquipmentSlot(4, EBlueprintEquipmentSlotType.Armor, false, true);
				SetVisualForEquipmentSlot(4, EBlueprintEquipmentSlotType.Weapon, false, true);
			}
			else
			{
				// Levels are one-based and tiers zero-based. For example, level 3 gives tier 2,
				// and level 6 gives tier 5, which selects the level 6 meshes and materials.
				SetVisualForEquipmentSlot(progressionByEquipmentSlot[0].Level - 1, EBlueprintEquipmentSlotType.Helmet);
				SetVisualForEquipmentSlot(progressionByEquipmentSlot[1].Level - 1, EBlueprintEquipmentSlotType.ShoulderPads);
				SetVisualForEquipmentSlot(progressionByEquipmentSlot[2].Level - 1, EBlueprintEquipmentSlotType.Armor);
				SetVisualForEquipmentSlot(progressionByEquipmentSlot[3].Level - 1, EBlueprintEquipmentSlotType.Weapon);
			}
		}
		// Started even when no ProgressionManager exists. In that case no slots are refreshed and
		// the list is not cleared.
		StartCoroutine(WaitUntilAllPartsAreReady());
	}

	protected virtual void SetVisualForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot, bool aIsKnightUpgrade = false, bool aIslevelForced = false)
	{
		// Unforced tiers are capped at 5, so a level 9 entry (tier 8) is loaded as tier 5.
		int usedTier = ((!aIslevelForced) ? Mathf.Min(aUnlockedTier, 5) : aUnlockedTier);
		// Run on the CoroutineManager rather than on this component, so deactivating this object
		// does not stop the loading.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadMaterialForEquipmentSlot(usedTier, aEquipmentSlot, aIsKnightUpgrade));
	}

	private IEnumerator LoadMaterialForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot, bool aIsKnightUpgrade = false)
	{
		// Tier 5 and above switch to the level 6 assets. Below that, only weapon and chest meshes
		// are switched back, and helmet and armor keep their current materials.
		if (aUnlockedTier >= 5)
		{
			switch (aEquipmentSlot)
			{
			case EBlueprintEquipmentSlotType.Weapon:
				if (m_KnightVisualReference.m_WeaponPartLvl6 != null)
				{
					m_KnightVisualReference.m_WeaponPartLvl6.gameObject.SetActive(true);
					m_KnightVisualReference.m_WeaponPartLvl6.enabled = true;
					if (m_KnightVisualReference.m_WeaponPart != null)
					{
						m_KnightVisualReference.m_WeaponPart.gameObject.SetActive(false);
					}
					// Repointing WeaponPart makes the texture step and
					// GetSkinnedMeshRendererByEquipmentSlot act on the level 6 renderer.
					m_KnightVisualReference.WeaponPart = m_KnightVisualReference.m_WeaponPartLvl6;
				}
				break;
			case EBlueprintEquipmentSlotType.ShoulderPads:
				if (m_KnightVisualReference.m_ChestPartLvl6 != null)
				{
					m_KnightVisualReference.m_ChestPartLvl6.gameObject.SetActive(true);
					m_KnightVisualReference.m_ChestPartLvl6.enabled = true;
					if (m_KnightVisualReference.m_ChestPart != null)
					{
						m_KnightVisualReference.m_ChestPart.gameObject.SetActive(false);
					}
					m_KnightVisualReference.ChestPart = m_KnightVisualReference.m_ChestPartLvl6;
				}
				RData chestMatlvl6RData = EKnightMap.GetKnightData(m_KnightType).m_ChestMaterialLvl6RData;
				if (!RData.IsNullOrEmpty(chestMatlvl6RData))
				{
					yield return chestMatlvl6RData.Load();
					// Falls back to the regular chest renderer when the knight has no level 6
					// chest mesh.
					SkinnedMeshRenderer chestPartTarget = (m_KnightVisualReference.m_ChestPartLvl6 != null) ? m_KnightVisualReference.m_ChestPartLvl6 : m_KnightVisualReference.m_ChestPart;
					// Replaces the whole material list with the single loaded material. The
					// resource is disposed only after it has been assigned.
					chestPartTarget.materials = new Material[1]
					{
						chestMatlvl6RData.target as Material
					};
					chestMatlvl6RData.Dispose();
					if (aIsKnightUpgrade)
					{
						if (m_FxHandler != null)
						{
							// During an upgrade, the FX entry for this part (0 helmet, 1 chest, 2
							// armor) is given the renderer's properties, and the glow thickness is
							// set to 0.3.
							m_FxHandler.m_UpgradeFXs[1].SetOldProperties(chestPartTarget);
						}
						chestPartTarget.materials[0].SetFloat("_GlowThickness", 0.3f);
					}
				}
				break;
			case EBlueprintEquipmentSlotType.Armor:
				RData baseMatlvl6RData = EKnightMap.GetKnightData(m_KnightType).m_BaseMaterialLvl6RData;
				if (!RData.IsNullOrEmpty(baseMatlvl6RData))
				{
					yield return baseMatlvl6RData.Load();
					m_KnightVisualReference.m_BasePart.materials = new Material[1]
					{
						baseMatlvl6RData.target as Material
					};
					baseMatlvl6RData.Dispose();
					if (aIsKnightUpgrade)
					{
						if (m_FxHandler != null)
						{
							m_FxHandler.m_UpgradeFXs[2].SetOldProperties(m_KnightVisualReference.m_BasePart);
						}
						m_KnightVisualReference.m_BasePart.materials[0].SetFloat("_GlowThickness", 0.3f);
					}
				}
				break;
			case EBlueprintEquipmentSlotType.Helmet:
				RData helmetMatlvl6RData = EKnightMap.GetKnightData(m_KnightType).m_HelmetMaterialLvl6RData;
				if (!RData.IsNullOrEmpty(helmetMatlvl6RData))
				{
					yield return helmetMatlvl6RData.Load();
					m_KnightVisualReference.m_HelmetPart.materials = new Material[1]
					{
						helmetMatlvl6RData.target as Material
					};
					helmetMatlvl6RData.Dispose();
					if (aIsKnightUpgrade)
					{
						if (m_FxHandler != null)
						{
							m_FxHandler.m_UpgradeFXs[0].SetOldProperties(m_KnightVisualReference.m_HelmetPart);
						}
						m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat("_GlowThickness", 0.3f);
					}
				}
				break;
			}
		}
		else if (aEquipmentSlot == EBlueprintEquipmentSlotType.Weapon)
		{
			if (m_KnightVisualReference.m_WeaponPart != null)
			{
				m_KnightVisualReference.m_WeaponPart.gameObject.SetActive(true);
				m_KnightVisualReference.m_WeaponPart.enabled = true;
				if (m_KnightVisualReference.m_WeaponPartLvl6 != null)
				{
					m_KnightVisualReference.m_WeaponPartLvl6.gameObject.SetActive(false);
				}
				m_KnightVisualReference.WeaponPart = m_KnightVisualReference.m_WeaponPart;
			}
		}
		else if (aEquipmentSlot == EBlueprintEquipmentSlotType.ShoulderPads)
		{
			if (m_KnightVisualReference.m_ChestPart != null)
			{
				m_KnightVisualReference.m_ChestPart.gameObject.SetActive(true);
				m_KnightVisualReference.m_ChestPart.enabled = true;
				if (m_KnightVisualReference.m_ChestPartLvl6 != null)
				{
					m_KnightVisualReference.m_ChestPartLvl6.gameObject.SetActive(false);
				}
				m_KnightVisualReference.ChestPart = m_KnightVisualReference.m_ChestPart;
			}
		}
		// Clamped again because forced tiers skip the clamp in SetVisualForEquipmentSlot. The
		// texture lists are indexed by this value.
		int usedTier = Mathf.Min(aUnlockedTier, 5);
		// Waits for the texture step, so the slot becomes ready only after the material step has
		// finished too.
		yield return MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadTextureForEquipmentSlot(usedTier, aEquipmentSlot));
	}

	protected IEnumerator LoadTextureForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot)
	{
		EquipmentTextureInfo usedTextureForEquipmentSlot = GetTextureToApplyOnPart(aEquipmentSlot, aUnlockedTier);
		if (usedTextureForEquipmentSlot == null)
		{
			// Exits without marking the slot ready or raising KnightTextureIsReady.
			yield break;
		}
		yield return usedTextureForEquipmentSlot.m_TextureMain.Load();
		yield return usedTextureForEquipmentSlot.m_TextureEmissive.Load();
		// Read after both loads so that it picks up the renderer chosen by the material step, such
		// as the level 6 chest.
		SkinnedMeshRenderer equipmentMesh = GetSkinnedMeshRendererByEquipmentSlot(aEquipmentSlot);
		if (equipmentMesh != null)
		{
			Texture mainTextureLoaded = usedTextureForEquipmentSlot.m_TextureMain.target as Texture;
			equipmentMesh.materials[0].SetTexture("_MainTex", mainTextureLoaded);
			Texture emissiveTextureLoaded = usedTextureForEquipmentSlot.m_TextureEmissive.target as Texture;
			equipmentMesh.materials[0].SetTexture("_EmissionMap", emissiveTextureLoaded);
			// Every material that has a _Dissolve property is set to -0.5, the same value
			// InitAxlVisual uses.
			for (int i = 0; i < equipmentMesh.materials.Length; i++)
			{
				if (equipmentMesh.materials[i].HasProperty("_Dissolve"))
				{
					equipmentMesh.materials[i].SetFloat("_Dissolve", -0.5f);
				}
			}
		}
		usedTextureForEquipmentSlot.m_TextureMain.Dispose();
		usedTextureForEquipmentSlot.m_TextureEmissive.Dispose();
		if (KnightTextureIsReady != null)
		{
			KnightTextureIsReady(m_KnightType);
		}
		// Guards against duplicates, so repeated loads of a slot cannot push the count past four.
		if (!m_ReadyEquipementSlots.Contains(aEquipmentSlot))
		{
			m_ReadyEquipementSlots.Add(aEquipmentSlot);
		}
	}

	public void OnKnightEquipmentUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData, bool aFullEquipmentUpgrade)
	{
		// Events that arrive while the object is inactive are ignored and never replayed.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (aFullEquipmentUpgrade)
		{
			// A full upgrade plays the upgrade sequence only on the matching knight.
			if (aKnightType == m_KnightType)
			{
				StartCoroutine(UpgradeEquipment(aSlotType, aProgressionData));
			}
		}
		else
		{
			// A partial upgrade triggers ArmorSwitch on this animator for any knight type.
			Animator animator = GetComponent<Animator>();
			if (animator)
			{
				animator.SetTrigger("ArmorSwitch");
			}
		}
	}

	protected virtual IEnumerator UpgradeEquipment(EBlueprintEquipmentSlotType aEquipment, KnightEquipmentProgressionData aProgressionData)
	{
		// Sequence: ArmorSwitch plus 1s, FX and sound plus 1s, apply the new tier, wait for the
		// slot's FX to switch off, ArmorGet plus 4s. Without an animator, the two animator waits
		// are skipped.
		m_UpgradingKnight = true;
		Animator animatorObj = GetComponent<Animator>();
		if (animatorObj)
		{
			animatorObj.SetTrigger("ArmorSwitch");
			yield return new WaitForSeconds(1f);
		}
		ActivateUpgradeFX(aEquipment);
		yield return new WaitForSeconds(1f);
		// Passes the upgrade flag so that tier 5 materials receive the FX properties and the glow.
		SetVisualForEquipmentSlot(aProgressionData.Level - 1, aEquipment, true);
		if (m_FxHandler != null)
		{
			// The FX list is indexed by the slot's enum value, and each entry must be switched off
			// outside this method for the sequence to go on.
			while (m_FxHandler.m_UpgradeFXs[(int)aEquipment].enabled)
			{
				yield return null;
			}
		}
		if (animatorObj)
		{
			animatorObj.SetTrigger("ArmorGet");
			yield return new WaitForSeconds(4f);
		}
		m_UpgradingKnight = false;
		// Stops the sound that ActivateUpgradeFX started.
		MonoSingleton<AudioManager>.Instance.StopSound("Celebration_SFX");
	}

	protected void ActivateUpgradeFX(EBlueprintEquipmentSlotType aEquipment)
	{
		if (m_FxHandler != null)
		{
			m_FxHandler.m_UpgradeFXs[(int)aEquipment].enabled = true;
		}
		MonoSingleton<AudioManager>.Instance.PlaySound("Celebration_SFX", 1f, 0f, 0f);
	}

	public IEnumerator SetUpgradeFX(KnightUpgradeFXHandler aFxHandler)
	{
		Animator animatorObj = GetComponent<Animator>();
		// The animator is off for one frame while the handler is aligned with this transform and
		// its FX are reparented. It is turned back on at the end.
		animatorObj.enabled = false;
		yield return null;
		m_FxHandler = aFxHandler;
		m_FxHandler.transform.position = base.transform.position;
		m_FxHandler.transform.rotation = base.transform.rotation;
		foreach (UpgradeFx fx in m_FxHandler.m_UpgradeFXs)
		{
			Transform partTransform = GetChild(base.transform, fx.m_TargetAttachPointName);
			Transform volumeTransform = GetChild(base.transform, fx.m_TargetVolumeAttachPointName);
			// An FX is attached only if both of its named attach points exist. Otherwise it stays
			// where it was.
			if (partTransform != null && volumeTransform != null)
			{
				fx.transform.parent = partTransform;
				foreach (GameObject volume in fx.m_UpgradeVolumes)
				{
					volume.transform.parent = volumeTransform;
				}
			}
		}
		animatorObj.enabled = true;
	}

	public Transform GetChild(Transform t, string name)
	{
		// Searches inactive children too, plus t itself. It returns the first match in hierarchy
		// order, or null if none.
		Component[] children = t.GetComponentsInChildren(typeof(Transform), true);
		foreach (Component c in children)
		{
			if (c.gameObject.name == name)
			{
				return c as Transform;
			}
		}
		return null;
	}

	public void ChangeShieldTexture(Texture2D aNewTexture)
	{
		// Requires the shield renderer to have at least two materials.
		m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture = aNewTexture;
		ColorModifier colorModifier = GetComponent<ColorModifier>();
		if (colorModifier != null && colorModifier.ShieldFXRendererIndexes != null)
		{
			// Also updates the material that ColorModifier keeps as the previous one at entry 1,
			// so that both hold the new texture.
			colorModifier.ShieldFXRendererIndexes[1].GetPreviousMaterial().mainTexture = aNewTexture;
		}
	}

	public void ChangeShieldTextureBackToDefault()
	{
		// Restores the texture captured in InitVisualController. This is null if that capture
		// never ran.
		m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture = m_ShieldDefaultTexture;
		ColorModifier colorModifier = GetComponent<ColorModifier>();
		if (colorModifier != null && colorModifier.ShieldFXRendererIndexes != null)
		{
			colorModifier.ShieldFXRendererIndexes[1].GetPreviousMaterial().mainTexture = m_ShieldDefaultTexture;
		}
	}

	protected virtual SkinnedMeshRenderer GetSkinnedMeshRendererByEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
	{
		SkinnedMeshRenderer equipmentMesh = null;
		switch (aEquipmentSlot)
		{
		case EBlueprintEquipmentSlotType.Armor:
			equipmentMesh = m_KnightVisualReference.m_BasePart;
			break;
		case EBlueprintEquipmentSlotType.Helmet:
			equipmentMesh = m_KnightVisualReference.m_HelmetPart;
			break;
		case EBlueprintEquipmentSlotType.ShoulderPads:
			// ChestPart and WeaponPart point at whichever renderer, regular or level 6, the
			// material step last activated.
			equipmentMesh = m_KnightVisualReference.ChestPart;
			break;
		default:
			// Weapon and any other slot value fall through to the weapon renderer.
			equipmentMesh = m_KnightVisualReference.WeaponPart;
			break;
		}
		return equipmentMesh;
	}

	private EquipmentTextureInfo GetTextureToApplyOnPart(EBlueprintEquipmentSlotType aEquipmentSlot, int aTierNumber)
	{
		EquipmentTextureInfo[] textureListForEquipmentSlot = GetTextureListForEquipmentSlot(aEquipmentSlot);
		// The tier indexes the array directly, so each slot's list needs an entry for every tier
		// used, up to index 5.
		return textureListForEquipmentSlot[aTierNumber];
	}

	protected virtual EquipmentTextureInfo[] GetTextureListForEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
	{
		EquipmentTextureInfo[] equipmentTexture = null;
		switch (aEquipmentSlot)
		{
		case EBlueprintEquipmentSlotType.Armor:
			equipmentTexture = EKnightMap.GetKnightData(m_KnightType).m_BaseTextures;
			break;
		case EBlueprintEquipmentSlotType.Helmet:
			equipmentTexture = EKnightMap.GetKnightData(m_KnightType).m_HelmetTextures;
			break;
		case EBlueprintEquipmentSlotType.ShoulderPads:
			equipmentTexture = EKnightMap.GetKnightData(m_KnightType).m_ChestTextures;
			break;
		default:
			equipmentTexture = EKnightMap.GetKnightData(m_KnightType).m_WeaponTextures;
			break;
		}
		return equipmentTexture;
	}

	public void InitAxlVisual(KnightVisualReference aVisualRef)
	{
		// Uses a reference passed in rather than this object's component, and loads no textures.
		m_KnightVisualReference = aVisualRef;
		// Casts 0 to 3 into slot types, the four slots the other methods handle.
		for (int i = 0; i < 4; i++)
		{
			EBlueprintEquipmentSlotType aEquipmentSlot = (EBlueprintEquipmentSlotType)i;
			SkinnedMeshRenderer skinnedMeshRendererByEquipmentSlot = GetSkinnedMeshRendererByEquipmentSlot(aEquipmentSlot);
			for (int j = 0; j < skinnedMeshRendererByEquipmentSlot.materials.Length; j++)
			{
				if (skinnedMeshRendererByEquipmentSlot.materials[j].HasProperty("_Dissolve"))
				{
					skinnedMeshRendererByEquipmentSlot.materials[j].SetFloat("_Dissolve", -0.5f);
				}
			}
		}
	}

	private void OnDestroy()
	{
		if (m_EnableAutoRefresh && MonoSingleton<ProgressionManager>.IsInstantiated && MonoSingleton<ProgressionManager>.Instance.EquipmentProgression != null)
		{
			// Paired with the subscription in InitVisualController.
			MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete -= OnKnightEquipmentUpgradeCompleted;
		}
		m_ShieldDefaultTexture = null;
		m_KnightVisualReference = null;
		m_FxHandler = null;
	}

	public void ChangeGemLayer(int aLayer)
	{
		int gemParentCount = m_KnightVisualReference.m_GemParent.Count;
		for (int i = 0; i < gemParentCount; i++)
		{
			Transform gemParent = m_KnightVisualReference.m_GemParent[i];
			// The generic call without an argument skips inactive children, so renderers that are
			// inactive at the time keep their layer.
			Renderer[] renderers = gemParent.GetComponentsInChildren<Renderer>();
			if (renderers == null)
			{
				continue;
			}
			int rendererCount = renderers.Length;
			for (int j = 0; j < rendererCount; j++)
			{
				renderers[j].gameObject.layer = aLayer;
			}
		}
	}

	public void SetKnightVisualActive(bool aActive)
	{
		// Hides or shows only the visual parent, leaving this component active, unlike
		// SetKnightActive.
		m_KnightVisualReference.m_VisualParent.gameObject.SetActive(aActive);
	}
}
