/*
 * Serializable side bounds, where back and front default to 6 and left and right default to 0.
 */
using UnityEngine;

[System.Serializable]
public class Limits
{
    public float m_Left;
    public float m_Right;
    public float m_Back = 6f;
    public float m_Front = 6f;
}
