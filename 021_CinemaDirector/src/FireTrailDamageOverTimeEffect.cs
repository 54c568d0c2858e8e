/*
 * Damage-over-time variant that replaces each hit's sound with a fixed fire-trail sound.
 */
using UnityEngine;

public class FireTrailDamageOverTimeEffect : DamageOverTimeEffect
{
	protected override void GiveHit(HitData aHitData)
	{
		aHitData.HitSoundName = "LavaBloblin_Fire_Trail_Hit_SFX";
		base.GiveHit(aHitData);
	}
}
