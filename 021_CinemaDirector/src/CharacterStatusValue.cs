using UnityEngine;

/// <summary>
/// A modifiable character value: the real value sums what was added, the capped value is it clamped
/// to [min, max].
/// </summary>
public class CharacterStatusValue
{
    private float m_Value;
    private float m_Min;
    private float m_Max;

    public CharacterStatusValue(float aValue, float aMin, float aMax)
    {
        m_Value = aValue;
        m_Min = aMin;
        m_Max = aMax;
    }

    public void AddValue(float aValue)
    {
        m_Value += aValue;
    }

    public void SetValue(float aValue)
    {
        m_Value = aValue;
    }

    public float GetRealValue()
    {
        return m_Value;
    }

    public float GetCappedValue()
    {
        return Mathf.Clamp(m_Value, m_Min, m_Max);
    }
}
