/*
 * Animates a TextMeshPro number that counts from the displayed value toward a target value.
 * AddLoot and RemoveLoot shift the target and restart a countdown of m_TimeToDisplayLoot seconds.
 * Update then moves the displayed number each frame so the gap closes roughly as the countdown
 * ends, playing an optional sound on every step. SetLoot jumps both values at once. The optional
 * tweener is switched on and back off within each frame's update.
 */
using UnityEngine;
using BelmeZa;
using TMPro;

public class LootCounter : MonoBehaviour
{
    public float m_TimeToDisplayLoot = 2.0f;
    public string m_SoundToPlay;

    private float m_LootDisplayTimer = 0.0f;

    private int m_TargetLoot = 0;
    private int m_DisplayedLoot = 0;
    private TextMeshProUGUI mLabel;

    public UITweener m_Tweener = null;

    void Awake()
    {
        if (mLabel == null)
        {
            mLabel = GetComponent<TextMeshProUGUI>();
        }
    }
    public void Init(string aSoundToPlay = null)
    {
        mLabel = GetComponent<TextMeshProUGUI>();
        m_SoundToPlay = aSoundToPlay;
    }

    void Update()
    {
        DisplayLoot();
    }

    private void DisplayLoot()
    {
        if(m_TargetLoot != m_DisplayedLoot)
        {
            // With no label nothing advances, and the gap stays until a label is found through
            // Awake or Init.
            if (mLabel == null)
            {
                return;
            }
            if(m_Tweener != null)
            {
                m_Tweener.enabled = true;
            }
            if(m_LootDisplayTimer > 0.0f)
            {
                if(m_TargetLoot > m_DisplayedLoot)
                {
                    // The step is the rate needed to finish in the remaining time: a gap of 300, a
                    // timer of 1.5 s and a deltaTime of 0.02 give 300 / 1.5 * 0.02 = 4 per frame.
                    int lLoootStep = (int)((m_TargetLoot - m_DisplayedLoot) / m_LootDisplayTimer * Time.deltaTime);

                    // Small gaps truncate to zero, so at least one unit moves per frame and the
                    // count cannot stall.
                    if(lLoootStep == 0)
                    {
                        lLoootStep = 1;
                    }

                    m_LootDisplayTimer -= Time.deltaTime;

                    if(!string.IsNullOrEmpty(m_SoundToPlay))
                    {
                        // The sound plays on every frame that moves the count, not once per
                        // AddLoot or RemoveLoot call.
                        AudioManager.Instance.PlaySound(m_SoundToPlay, 1f, 0f, 0f);
                    }

                    // Clamps to the target so the minimum step of 1 or the rounding never
                    // overshoots it.
                    if (m_DisplayedLoot + lLoootStep > m_TargetLoot)
                    {
                        m_DisplayedLoot = m_TargetLoot;
                    }
                    else
                    {
                        m_DisplayedLoot += lLoootStep;
                    }
                }
                else
                {
                    int lLoootStep = (int)((m_DisplayedLoot - m_TargetLoot) / m_LootDisplayTimer * Time.deltaTime);

                    if(lLoootStep == 0)
                    {
                        lLoootStep = 1;
                    }

                    m_LootDisplayTimer -= Time.deltaTime;

                    if (!string.IsNullOrEmpty(m_SoundToPlay))
                    {
                        AudioManager.Instance.PlaySound(m_SoundToPlay, 1f, 0f, 0f);
                    }

                    if (m_DisplayedLoot - lLoootStep < m_TargetLoot)
                    {
                        m_DisplayedLoot = m_TargetLoot;
                    }
                    else
                    {
                        m_DisplayedLoot -= lLoootStep;
                    }
                }
            }
            else
            {
                // Once the countdown is used up, any remaining gap is closed in one jump.
                m_DisplayedLoot = m_TargetLoot;
            }

            mLabel.text = m_DisplayedLoot.ToString();
            if (m_Tweener != null)
            {
                m_Tweener.enabled = false;
            }
        }
    }

    public int LootToAdd
    {
        get
        {
            return m_TargetLoot;
        }
    }

    public int DisplayedLoot
    {
        get
        {
            return m_DisplayedLoot;
        }
    }

    public float LootDisplayTimer
    {
        get
        {
            return m_LootDisplayTimer;
        }
    }

    public void SetLoot(int aLootToSet)
    {
        m_DisplayedLoot = aLootToSet;
        m_TargetLoot = m_DisplayedLoot;
        // Needs mLabel to be set already; the label updates at once instead of waiting for Update.
        mLabel.text = aLootToSet.ToString();
    }

    public void AddLoot(int aLootToAdd)
    {
        // Repeated adds pile into the target and restart the full countdown from whatever value is
        // displayed now.
        m_TargetLoot += aLootToAdd;
        m_LootDisplayTimer = m_TimeToDisplayLoot;
    }

    public void RemoveLoot(int aLootToRemove)
    {
        m_TargetLoot -= aLootToRemove;
        m_LootDisplayTimer = m_TimeToDisplayLoot;
    }
}
