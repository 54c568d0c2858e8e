using UnityEngine;
using BelmeZa;

/// <summary>
/// Simple class to handle callbacks from animators.
/// </summary>
public class ChallengeFeedbackCallback : MonoBehaviour
{
    /// <summary>
    /// Reference to the MissionConfirm screen component.
    /// </summary>
    public MissionConfirm m_MissionConfirm;

    /// <summary>
    /// Called when win feedback animation finishes.
    /// </summary>
    public void WinAnimationFinish()
    {
        // Win and loss animations both end in the same call on the confirm screen.
        m_MissionConfirm.AnimationFeedbackFinish();
    }

    /// <summary>
    /// Called when loose feedback animation finishes.
    /// </summary>
    public void LooseAnimationFinish()
    {
        m_MissionConfirm.AnimationFeedbackFinish();
    }
}
