/*
 * Relays a quest item's animation end points to its quest: the out animation either removes the
 * quest or swaps in a new one, and the in animation grants the power reward and ends the switching
 * state.
 */
using UnityEngine;
using I2.Loc;
using BelmeZa;

public class QuestItemAnimationCallback : MonoBehaviour
{
    public Quest m_Quest;
    public void OnOutAnimationDone()
    {
        if (!m_Quest.m_ChangingIncompleteQuest)
        {
            m_Quest.RemoveQuest();
        }
        else
        {
            m_Quest.ChangeQuest();
        }
    }

    public void OnInAnimationDone()
    {
        m_Quest.GivePowerReward();

        MonoSingleton<QuestManager>.Instance.m_IsSwitchingQuest = false;        
    }
}
