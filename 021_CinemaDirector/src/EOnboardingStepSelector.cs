/*
 * Serializable concrete EnumSelector so an EOnboardingStep value can be stored in serialized
 * fields.
 */
using UnityEngine;
using System;

[Serializable]
public class EOnboardingStepSelector : EnumSelector<EOnboardingStep>
{
}
