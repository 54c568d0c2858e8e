/*
 * Prepares the knight models for a cutscene. It picks the knight type to show: the controlled
 * knight, else the first party member, else Clay. It finds each child named "CS_<type>", adds
 * visual components to it and maps its skinned mesh renderers to armour parts in a fixed order for
 * each type. On the shown knight it then creates two gem anchor transforms under a rig bone, at
 * offsets that depend on the type. Nothing runs until Init is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Pairs a found child object with its knight type; it is built and used only inside Init.
/// </summary>
internal class KnightVisualCutsceneInfo
{
	public GameObject m_Obj;
	public EKnightType m_KnightType;
	public KnightVisualCutsceneInfo()
	{
	}
}

public class KnightVisualCutscene : MonoBehaviour
{
	public void Init()
	{
		KnightVisualReference knightVisualReference = null;
		EKnightType showKnightType = EKnightType.None;
		// CombatManager may be absent, and then the choice falls back to the party.
		if(MonoSingleton<CombatManager>.Instance != null)
		{
			KnightController kc = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			if(kc != null)
			{
				showKnightType = kc.GetKnightType();
			}
		}
		// This also applies when the controlled knight reports None.
		if (showKnightType == EKnightType.None)
		{
			ReadOnlyCollection<EKnightType> party = MonoSingleton<ProgressionManager>.Instance.GetParty();
			if (party.Count > 0)
			{
				showKnightType = party[0];
			}
			else
			{
				showKnightType = EKnightType.Clay;
			}

		}

		List<KnightVisualCutsceneInfo> knightObjectInfoList = new List<KnightVisualCutsceneInfo>();
		// Looks for a direct child "VisualParent" and uses this object itself when there is none.
		Transform visualParent = this.transform.Find("VisualParent");
		if (visualParent == null)
		{
			visualParent = this.transform;
		}
		// Every enum value, None included, is tried as a child name, so EKnightType.Axl looks for
		// "CS_Axl".
		foreach (EKnightType kt in Enum.GetValues(typeof(EKnightType)))
		{
			Transform childTr = visualParent.Find("CS_" + kt.ToString());
			if (childTr == null)
			{
				continue;
			}
			KnightVisualCutsceneInfo info = new KnightVisualCutsceneInfo();
			info.m_KnightType = kt;
			info.m_Obj = childTr.gameObject;
			knightObjectInfoList.Add(info);			
		}
		for (int i = 0; i < knightObjectInfoList.Count; ++i)
		{
			var info = knightObjectInfoList[i];
			var kvc = info.m_Obj.AddComponent<KnightVisualController>();
			kvc.m_AutoUpdateKnight = info.m_KnightType;

			KnightVisualReference kvr = info.m_Obj.AddComponent<KnightVisualReference>();
			// Renderers come back in hierarchy order, so the indices below rely on the child order
			// in the model; Axl needs six renderers, every other type needs seven, and fewer
			// throws.
			SkinnedMeshRenderer[] partRenderer = info.m_Obj.GetComponentsInChildren<SkinnedMeshRenderer>();
			switch (info.m_KnightType)
			{
				case EKnightType.Axl:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_HelmetPart = partRenderer[2];
					kvr.m_ShieldPart = partRenderer[3];
					kvr.m_WeaponPart = partRenderer[4];
					kvr.m_WeaponPartLvl6 = partRenderer[5];
					break;
				case EKnightType.Clay:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_ChestPartLvl6 = partRenderer[2];
					kvr.m_HelmetPart = partRenderer[3];
					kvr.m_ShieldPart = partRenderer[4];
					kvr.m_WeaponPart = partRenderer[5];
					kvr.m_WeaponPartLvl6 = partRenderer[6];
					break;
				case EKnightType.Aaron:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_HelmetPart = partRenderer[2];
					kvr.m_ShieldPart = partRenderer[3];
					kvr.m_WeaponPart = partRenderer[4];
					kvr.m_WeaponPartLvl6 = partRenderer[5];
					kvr.m_ChestPartLvl6 = partRenderer[6];
					break;
				case EKnightType.Lance:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_ChestPartLvl6 = partRenderer[2];
					kvr.m_HelmetPart = partRenderer[3];
					kvr.m_ShieldPart = partRenderer[4];
					kvr.m_WeaponPart = partRenderer[5];
					kvr.m_WeaponPartLvl6 = partRenderer[6];
					break;
				case EKnightType.Macy:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_ChestPartLvl6 = partRenderer[2];
					// Macy's order puts the weapon before the helmet and the shield.
					kvr.m_WeaponPart = partRenderer[3];
					kvr.m_HelmetPart = partRenderer[4];
					kvr.m_ShieldPart = partRenderer[5];
					kvr.m_WeaponPartLvl6 = partRenderer[6];
					break;
				default:
					kvr.m_BasePart = partRenderer[0];
					kvr.m_ChestPart = partRenderer[1];
					kvr.m_ChestPartLvl6 = partRenderer[2];
					kvr.m_HelmetPart = partRenderer[3];
					kvr.m_ShieldPart = partRenderer[4];
					kvr.m_WeaponPart = partRenderer[5];
					kvr.m_WeaponPartLvl6 = partRenderer[6];
					break;
			}
			if (info.m_KnightType == showKnightType)
			{
				knightVisualReference = kvr;
			}

		}
		// If the shown type has no "CS_" child, no gem anchors are made and m_GemParent is left as
		// it was.
		if (knightVisualReference == null)
		{
			return;
		}

		Transform parentTr = null;
		Transform knightTr = knightVisualReference.transform;
		// Types without a case here, or a bone path that is not found, leave parentTr null, so the
		// anchors end up at the scene root.
		switch (showKnightType)
		{
			case EKnightType.Aaron:
				parentTr = knightTr.Find("Aaron_Rig:jnts/Aaron_Rig:jnt_root/Aaron_Rig:jnt_attach_shield");
				break;
			case EKnightType.Axl:
				parentTr = knightTr.Find("Axl_rig:jnts/Axl_rig:jnt_root/Axl_rig:jnt_attach_shield");
				break;
			case EKnightType.Clay:
				parentTr = knightTr.Find("Clay:jnts/Clay:jnt_root/Clay:jnt_attach_hand_r");
				break;
			case EKnightType.Lance:
				parentTr = knightTr.Find("Lance_Rig:jnts/Lance_Rig:jnt_root/Lance_Rig:jnt_attach_hand_l");
				break;
			case EKnightType.Macy:
				parentTr = knightTr.Find("Macy_Rig:jnts/Macy_Rig:jnt_root/Macy_Rig:jnt_attach_hand_l");
				break;
		}

		// Each array gives two anchors: Axl's and the default pair mirror each other in x, and
		// Aaron's mirror in z.
		Vector3[] localOffset = null;
		switch (showKnightType)
		{			
			case EKnightType.Axl:
				localOffset = new Vector3[] { new Vector3(-0.4f, 0.2f, 0.419f), new Vector3(0.4f, 0.2f, 0.419f) };
				break;
			case EKnightType.Aaron:
				localOffset = new Vector3[] { new Vector3(-0.2f, 0.56f, 0.4f), new Vector3(-0.2f, 0.56f, -0.4f) };
				break;
			default:
				localOffset = new Vector3[] { new Vector3(0.4f, 0.665f, 0.2f), new Vector3(-0.4f, 0.665f, 0.2f) };
				break;
		}
		// A fresh list replaces any earlier one on each call.
		knightVisualReference.m_GemParent = new List<Transform>();

		for (int i = 0; i < localOffset.Length; ++i) 
		{
			GameObject gemParentObj = new GameObject();
			gemParentObj.transform.SetParent(parentTr);
			// Local values are set after parenting, so the offsets are in the bone's space.
			gemParentObj.transform.localPosition = localOffset[i];
			if (showKnightType == EKnightType.Axl)
			{
				// Axl's anchors are turned 90 degrees about local X; the other types keep the
				// bone's orientation.
				gemParentObj.transform.localRotation = Quaternion.Euler(90,0,0);
			}
			else
			{
				gemParentObj.transform.localRotation = Quaternion.identity;
			}
			gemParentObj.transform.localScale = Vector3.one;
			knightVisualReference.m_GemParent.Add(gemParentObj.transform);
		}
	}

}
