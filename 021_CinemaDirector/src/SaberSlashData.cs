/*
 * Saber weapon settings: the hit effect, its color list and the sound names for appear, hit, loop
 * and disappear.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SaberSlashData : AbstractWeaponData {
	public RData m_HitFX;
	public List<FXColor> m_HitFXColor = new List<FXColor>();
	public string m_AppearSFXLinkage = "SaberSlash_Appear_SFX";
	public string m_HitSFXLinkage = "SaberSlash_Hit_SFX";
	public string m_LoopingSFXLinkage = "SaberSlash_Looping_SFX";
	public string m_DisappearSFXLinkage = "SaberSlash_Disappear_SFX";
}
