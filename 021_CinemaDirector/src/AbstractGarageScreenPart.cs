/*
 * Base for garage screen parts; each subclass defines its back-button handling.
 */
using UnityEngine;
using BelmeZa;

public abstract class AbstractGarageScreenPart : MonoBehaviour {
	public GarageScreen m_GarageScreen;
	public ButtonIgloo m_RotationStartRestricter;
	public abstract void BackButtonClick();
	
}
