/*
 * RockPillar that ignores breaks while m_IsInvulnerable is set, raises OnPillarBreak after each
 * real break, exposes its secure point, and plays no break sound.
 */
using BelmeZa;
using UnityEngine;

public class JestroFBPillar : RockPillar
{
    [HideInInspector]
    public bool m_IsInvulnerable;

    public event System.Action<JestroFBPillar> OnPillarBreak;

    public override void BreakGPI(Vector3 aOrigin)
    {
        if (m_IsInvulnerable) return;
        
        base.BreakGPI(aOrigin);
        if (OnPillarBreak != null) OnPillarBreak(this);
    }

    public BoxColliderDelegate SecurePoint
    {
        get { return m_SecurePoint; }
    }
    
    protected override void PlayPillarBreakSFX()
    {
    }
}
