/*
 * Serializable pair of a power icon and its animator and effect, set in the Inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class PowerIconInfo
{
   public CraftPowerIcon   m_PowerIcon;
   public Animator         m_Animator;

   public ParticleSystem m_FX;
}
