/*
 * Player options: three volume levels and a language code, serializable.
 */
using UnityEngine;

[System.Serializable]
public struct OptionsData
{
    public float m_MusicVolume;
    public float m_FXVolume;
    public float m_VOVolume;
    public string m_LanguageCode;
}
