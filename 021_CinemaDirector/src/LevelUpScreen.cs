/*
 * Plays the level-up animation while the GameBlocker widget screen is shown, then hides the
 * blocker and this screen once OnAnimationFinish is called.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class LevelUpScreen : UIScreen
{
    public Animator m_Animator = null;

	private void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.GameBlocker, null);
        m_Animator.SetTrigger("IsLevelUp");
    }

    /// <summary>
    /// The blocker is hidden before the screen itself, so it never outlives the animation.
    /// </summary>
    public void OnAnimationFinish()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.GameBlocker);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }
}
