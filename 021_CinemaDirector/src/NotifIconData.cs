/*
 * Serializable settings: a flow groups notification steps, and each step holds a knight flag and a
 * blueprint reference that NotifIcon compares against spent blueprints.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

[Serializable]
public class NotifIconFlow
{
    public ENotifIconFlow m_Flow = ENotifIconFlow.None;
    public List<ENotifIconStep> m_Steps = null;
}

[Serializable]
public class NotifIconStep
{
    public ENotifIconStep m_Step = ENotifIconStep.None;
    public bool m_ActivateOnKnightRequired = false;
    public RData m_Blueprint = null;
}
