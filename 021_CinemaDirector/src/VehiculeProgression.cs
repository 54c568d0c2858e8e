/*
 * Serializable progress of one knight's vehicle: m_Parts holds one entry per part, indexed by the
 * EBlueprintVehiclePartType value, and the helpers read those entries.
 */
using System.Collections.Generic;

[System.Serializable]
public class VehiculeProgression
{
    public EKnightType m_KnightType;

    public List<VehiculePartProgression> m_Parts = new List<VehiculePartProgression>();


    /// <summary>
    /// Only IsPlacedOnVehicule counts here, not IsBuilded; an empty list returns true.
    /// </summary>
    public bool IsVehiculeFullyBuilded()
    {
        for (int i = 0; i < m_Parts.Count; i++)
        {
            if (!m_Parts[i].IsPlacedOnVehicule)
            {
                return false;
            }
        }

        return true;
    }

    public int GetVehicleLevel()
    {
        int averageLevel = 0;
        for (int i = 0; i < m_Parts.Count; i++)
        {
            averageLevel += m_Parts[i].CurrentLevel;
        }

        // Integer average: levels 1, 2 and 2 give 5 / 3 = 1; an empty list divides by 1 and gives
        // 0.
        averageLevel /= m_Parts.Count == 0 ? 1 : m_Parts.Count;

        return averageLevel;
    }

    public VehiculePartProgression GetPartProgressionByVehiclePartType(EBlueprintVehiclePartType aPartType)
    {
        if (m_Parts.Count == 0)
            return null;

        return m_Parts[(int)aPartType];
    }

    public bool IsVehiclePartBuilt(EBlueprintVehiclePartType aPartType)
    {
        bool isBuilt = false;

        VehiculePartProgression vehiculePartProgression = m_Parts[(int)aPartType];
        if (vehiculePartProgression != null)
        {
            // Either flag is enough for the part to count as built.
            if (vehiculePartProgression.IsBuilded || vehiculePartProgression.IsPlacedOnVehicule)
            {
                isBuilt = true;
            }
        }

        return isBuilt;
    }
}
