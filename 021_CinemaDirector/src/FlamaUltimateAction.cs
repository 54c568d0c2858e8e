using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// NONE is -1, so the real actions start at 0 and NUM_ACTIONS gives their count.
/// </summary>
public enum EFLAMA_ULTIMATE_ACTION
{
    NONE = -1,
    HAMMER_LINE,
    HAMMER_LINE_MULTILINE,
    HAMMER_BOMB,
    FIRE_CYCLONE,
    ICE_DRAGON_CIRCLING,
    ICE_DRAGON_TARGETED,
    ICE_DRAGON_SPIKES_CHARGED,
    ICE_DRAGON_SPIKES_NORMAL,
    DEATH_BLAZE,
    FLAMA_WRECK_HAMMER,
    SLIME_BLAST,
    NUM_ACTIONS
};

[Serializable]
public class FlamaUltimateAction
{
    [HideInInspector]
    public float m_RemainingTime;
    public float m_TriggerInterval;
    public EFLAMA_ULTIMATE_ACTION m_ActionType;
    /// <summary>
    /// Candidate actions, used alongside m_ActionType.
    /// </summary>
    public List<EFLAMA_ULTIMATE_ACTION> m_RandomActionType;
}
