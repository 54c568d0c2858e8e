/*
 * Maps each EKnightType to an RData entry through a mapper that is loaded on first access and
 * cached in a static field. The helpers index that mapper and cast the entry's target to
 * KnightData or MechData. The list helpers walk every enum value but skip None and Count.
 */
using System.Collections.Generic;
using BelmeZa;
public class EKnightMap : EnumMapper<EKnightType, RData> {
	private static EKnightMap m_Mapper = null;
	public static EKnightMap Value {
		get {
			if ( m_Mapper == null ) {
				// If the loaded target is not an EKnightMap, the as-cast leaves the field null, so
				// the next access tries the load again.
				m_Mapper = new RData("c845db4dbeb1ea245bc9baca60ebe498").target as EKnightMap;
			}
			return m_Mapper;
		}
	}
	public static RData GetValue(EKnightType aKey) {
		return Value[aKey];
	}

	public static KnightData GetKnightData(EKnightType aKey) {
		// Returns null when this key's target is not a KnightData, for example when it holds
		// MechData.
		return Value[aKey].target as KnightData;
	}

	public static MechData GetMechData(EKnightType aKey) {
		return Value[aKey].target as MechData;
	}

	public static List<KnightData> GetAllKnightData() {
		List<KnightData> result = new List<KnightData>();
		foreach (EKnightType key in System.Enum.GetValues(typeof(EKnightType))) {
			if (key == EKnightType.None || key == EKnightType.Count) continue;
			result.Add(GetKnightData(key));
		}
		return result;
	}

	public static List<RData> GetKnightRDataList() {
		List<RData> result = new List<RData>();
		foreach (EKnightType key in System.Enum.GetValues(typeof(EKnightType))) {
			if (key == EKnightType.None || key == EKnightType.Count) continue;
			result.Add(Value[key]);
		}
		return result;
	}
}
