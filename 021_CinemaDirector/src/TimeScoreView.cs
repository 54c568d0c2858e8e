/*
 * Leaderboard row that writes a ScoreEntry's rank, user name, powers and time into its text fields
 * and icons; when the scroll list reuses a pooled row, UnPool refills it from the entry carried by
 * its metadata.
 */
using System;
using BelmeZa;
using UnityEngine;
using TMPro;

public class TimeScoreView : VirtualScrollItem
{
    public TextMeshProUGUI		m_RankTextfield;
    public TextMeshProUGUI		m_NameTextfield;
    public TextMeshProUGUI		m_TimeTextfield;
    public PowerIcon[]			m_PowerIcons;
    
    public ScoreEntry Score
    {
        set
        {
            Rank = value.m_Rank;
            Name = value.m_Username;
            Powers = value.m_Powers;
            // The score value is read as milliseconds.
            Time = TimeSpan.FromMilliseconds(value.m_Score);
        }
    }
    
    public int Rank
    {
        set
        {
            m_RankTextfield.text = value.ToString();
        }
    }
    
    public string Name
    {
        set
        {
            m_NameTextfield.text = value;
        }
    }
    
    public EPower[] Powers
    {
        set
        {
            for (int i = 0; i < m_PowerIcons.Length; ++i)
            {
                PowerIcon icon = m_PowerIcons[i];
                // Icons past the end of the powers array, or holding NONE, are hidden; with three
                // icons and one power, only the first icon is shown.
                EPower power = i < value.Length ? value[i] : EPower.NONE;
                if (i < value.Length && power != EPower.NONE)
                {
                    icon.gameObject.SetActive(true);
                    icon.SetPower(power);
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }
            }
        }
    }
    
    public TimeSpan Time
    {
        set
        {
            // Minutes are total minutes, so an hour or more shows past 59; the last field is
            // hundredths, cut by integer division before rounding, e.g. 83456 ms gives "01:23:45".
            m_TimeTextfield.text = String.Format("{0:00}:{1:00}:{2:00}", 
                                                 (int)value.TotalMinutes,
                                                 value.Seconds,
                                                 Mathf.RoundToInt(value.Milliseconds / 10));
        }
    }
    
    public override void UnPool(IVirtualScrollItemMetaData aMetaData)
    {
        base.UnPool(aMetaData);
        var score = aMetaData.Data as ScoreEntry;
        Score = score;
    }
}
