/*
 * Pull target point, acceleration, and the optional start sound and FX with its pool name.
 */
using BelmeZa;
using UnityEngine;

public class PullEffectData : StatusEffectData
{
    public Vector3 m_PullOrigin;
    public float m_PullAcc;
    public string m_SoundToPlayOnInit;
    public RData m_FXToPlayOnHit;
    public string m_FXToPlayOnHit_Pool;
}
