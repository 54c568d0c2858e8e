/*
 * Serializable data pairing intro types with cutscenes, plus a chance from 0 to 1 for a funny
 * intro.
 */
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class CutsceneIntroData
{
	public CutsceneIntroKeyValuePair[] m_CutsceneIntroKeyValuePair;
	
	[Range(0f,1f)]
	public float m_FunnyIntroChance = 0.4f;
}

[System.Serializable]
public class CutsceneIntroKeyValuePair
{
	public EFortrexIntroType m_FortrexIntroType;
	public ECutscene m_IntroCutscene;
}
