/*
 * Serializable inspector data that pairs a knight type with six cutscene references and a
 * funny-intro chance.
 */
using BelmeZa;
using System;
using UnityEngine;

[Serializable]
public class FortrexIntroContainer
{
	public EKnightType m_KnightIntro;

	public RData m_FortrexIntroCutscene;

	public RData m_FortrexFunnyIntroCutscene;

	public RData m_OnFootIntroCutscene;

	public RData m_KnightVehicleIntroCutscene;

	public RData m_CaveOfGloomIntroCutscene;

	public RData m_InsideFortrexIntroCutscene;

	/// <summary>
	/// Shown as a 0–1 slider in the inspector; defaults to 0.4.
	/// </summary>
	[Range(0f, 1f)]
	public float m_FunnyIntroChance = 0.4f;
}
