/*
 * Hit target that ignores every hit, with its HP set to int.MinValue.
 */
using UnityEngine;
using BelmeZa;

public class LavariaFireWheelShield : HitableObject
{
	/* MONOBEHAVIORS *************************/
	private void Awake()
	{
		mHP = int.MinValue;
	}

	public override void ReceiveHit(HitData aHitData)
	{
	}
}
