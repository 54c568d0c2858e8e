/*
 * Singleton that resolves the VehiculeData references once in Init and answers lookups by knight
 * type, returning null when nothing matches.
 */
using System.Collections.Generic;
using BelmeZa;

public class VehiculeManager: MonoSingleton<VehiculeManager>
{
  
    public List<RData> VehiculeData;
	private List<VehiculeData> mVehiculeDataList = null;

	protected override void Init ()
	{
		mVehiculeDataList = new List<VehiculeData>();
		foreach (RData rdata in VehiculeData)
		{
			// A target that is not a VehiculeData is added as null.
			mVehiculeDataList.Add(rdata.target as VehiculeData);
		}
	}

    public VehiculeData GetVehiculeDataByKnightType(EKnightType aKnightType)
    {
		foreach (VehiculeData data in mVehiculeDataList)
        {
            if (data.KnightType == aKnightType)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches every vehicle with the knight type, not just the first, and returns the first part
    /// of the requested type it finds.
    /// </summary>
    public VehiculePart GetSpecificVehiclePartPerKnight(EKnightType aKnightType, EBlueprintVehiclePartType aPartType)
    {
		foreach (VehiculeData data in mVehiculeDataList)
        {
            if (data.KnightType == aKnightType)
            {
                foreach (VehiculePart part in data.m_VehiculePart)
                {
                    if (part.PartType == aPartType)
                    {
                        return part;
                    }
                }
            }
        }

        return null;
    }
}
