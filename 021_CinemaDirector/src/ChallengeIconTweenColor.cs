using UnityEngine;
using System;
using BelmeZa;

/// <summary>
/// Causes the challenge icon to have a flashing effect of a hue based on colors.
/// </summary>
public class ChallengeIconTweenColor : MonoBehaviour
{
    /// <summary>
    /// The original color.
    /// </summary>
    public Color m_FromColor;

    /// <summary>
    /// The destination color.
    /// </summary>
    public Color m_ToColor;

    /// <summary>
    /// The speed of the transition.
    /// </summary>
    public float m_Speed;

    /// <summary>
    /// Reference to the image component.
    /// </summary>
    public LinkImageIgloo m_Image;

    /// <summary>
    /// Reference to the button component.
    /// </summary>
    public ButtonIgloo m_Button;

    /// <summary>
    /// Info for the direction of the color.
    /// </summary>
    private int m_Orientation;

    /// <summary>
    /// Info for the direction of the red color.
    /// </summary>
    private float m_RedDiff;
    /// <summary>
    /// Info for the direction of the green color.
    /// </summary>
    private float m_GreenDiff;
    /// <summary>
    /// Info for the direction of the blue color.
    /// </summary>
    private float m_BlueDiff;

    /// <summary>
    /// The current destination color.
    /// </summary>
    private Color m_CurrentColorCheck;

    /// <summary>
    /// Bool used to verify if the color should be reset.
    /// </summary>
    private bool m_AlreadyResetColor;

    /// <summary>
    /// Min diff between the flashing color and the destination color.
    /// </summary>
    private const float MIN_DISTANCE_COLOR = 0.1f;

    /// <summary>
    /// Reset on start and enable
    /// </summary>
    private void Start()
    {
        // Each reset starts from m_FromColor with m_ToColor as the first target.
        Reset();
    }

    /// <summary>
    /// Started and closed the effect when enabled or disabled
    /// </summary>
    public void OnEnable()
    {
        Reset();
    }

    public void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// Update the color every frame to reflect the latest color calculated.
    /// </summary>
    private void Update()
    {
        //Only processes the flashing effect if the button is not interactable, if its state just changed then resets the colors. 
        if(m_Button.IsInteractable())
        {
            // The original color is restored only once per switch back to interactable.
            if(!m_AlreadyResetColor)
            {
                m_AlreadyResetColor = true;
                SetColorToOriginal();
            }
            return;
        }

        if(m_AlreadyResetColor)
        {
            m_AlreadyResetColor = false;
            // Flashing starts by jumping to the destination color, then moves back toward the
            // current target.
            SetColorToDestination();
        }

        //From here on, the object is alredy flashing

        // Store delta for each colors
        Color newColor = m_Image.color;
        // Each difference is the step still left toward the current target color.
        m_RedDiff   = m_CurrentColorCheck.r - m_Image.color.r;
        m_BlueDiff  = m_CurrentColorCheck.g - m_Image.color.g;
        m_GreenDiff = m_CurrentColorCheck.b - m_Image.color.b;

        //Check if the flahing is close to the end of the color interpolation
        if (IsTooCloseOf(m_CurrentColorCheck))
        {
            //If destination changes then reset the settings allowing for a flashing effect.
            m_CurrentColorCheck = (m_CurrentColorCheck == m_ToColor) ? m_FromColor : m_ToColor;
        }

        //Determines the orientation
        m_Orientation = Math.Sign(m_RedDiff);

        //Always use the positive value for interpolation since the orientation is kept somewhere else.
        m_RedDiff   = Mathf.Abs(m_RedDiff);
        // Step size shrinks with distance, so the color eases in toward the target.
        m_BlueDiff  = Mathf.Abs(m_BlueDiff);
        m_GreenDiff = Mathf.Abs(m_GreenDiff);

        //Interpolate the colors
        newColor.r = Mathf.MoveTowards(newColor.r, m_CurrentColorCheck.r, m_RedDiff * m_Speed * Time.deltaTime);
        newColor.g = Mathf.MoveTowards(newColor.g, m_CurrentColorCheck.g, m_BlueDiff * m_Speed * Time.deltaTime);
        newColor.b = Mathf.MoveTowards(newColor.b, m_CurrentColorCheck.b, m_GreenDiff * m_Speed * Time.deltaTime);

        //Update the image color
        m_Image.color = newColor;

        //Periodically performs a color check to avoid clipping issues ( color > 1, < 0 ).
        ResetColorLimit();
    }

    /// <summary>
    /// Resets the color of the image to prevent interpolation clipping issues.
    /// </summary>
    private void ResetColorLimit()
    {
        Color newColor = m_Image.color;
        // Clamps each channel into the 0 to 1 range.
        newColor.r = Mathf.Clamp01(newColor.r);
        newColor.g = Mathf.Clamp01(newColor.g);
        newColor.b = Mathf.Clamp01(newColor.b);
        m_Image.color = newColor;
    }

    /// <summary>
    /// Colors are reset to the original color.
    /// </summary>
    private void SetColorToOriginal()
    {
        m_Image.color = m_FromColor;
    }

    /// <summary>
    /// Colors are reset to the destination color.
    /// </summary>
    private void SetColorToDestination()
    {
        m_Image.color = m_ToColor;
    }

    /// <summary>
    /// Reset the parameters for colors interpolation.
    /// </summary>
    private void Reset()
    {
        m_CurrentColorCheck = m_ToColor;
        SetColorToOriginal();
        m_AlreadyResetColor = false;
    }

    /// <summary>
    /// Verifies if the image color is very close to the destination color.
    /// </summary>
    /// <param name="aColor">The color to be checked.</param>
    /// <returns>True if the color is close.</returns>
    private bool IsTooCloseOf(Color aColor)
    {
        // The target is seen as reached when the RGB distance drops below 0.1.
        return new Vector3(m_RedDiff, m_BlueDiff, m_GreenDiff).magnitude <  MIN_DISTANCE_COLOR;
    }
}
