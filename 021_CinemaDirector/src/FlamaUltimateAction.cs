/*
 * Serializable settings for one timed boss action: a trigger interval, a fixed action type and a
 * list of random action types.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FlamaUltimateAction
{
    [HideInInspector]
    public float m_RemainingTime;
    public float m_TriggerInterval;
    public EFLAMA_ULTIMATE_ACTION m_ActionType;
    public List<EFLAMA_ULTIMATE_ACTION> m_RandomActionType;
}
