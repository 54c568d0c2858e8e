using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
	public enum RDataAddResult
	{
		Added,
		AlreadyExists,
		AddRefused,
	}

	/// <summary>
	/// Where the asset behind a GUID lives.
	/// </summary>
	public class RDataValue
	{
		public readonly string m_Path;
		public readonly string m_Name;
		public readonly string m_TypeName;

		public RDataValue(string aPath, string aName, string aTypeName)
		{
			m_Path = aPath;
			m_Name = aName;
			m_TypeName = aTypeName;
		}

		public RDataValue(RData aData) : this(aData.path, aData.name, aData.TypeName)
		{
		}
	}

	/// <summary>
	/// The table from GUID to asset. It starts from the RDataTable text asset (one
	/// "guid	path	name	type" line per asset) and grows as bundles bring new assets.
	/// </summary>
	public static class RDataDictionary
	{
		private const string TABLE_RESOURCE = "RDataTable";
		private static Dictionary<string, RDataValue> s_Values;

		private static Dictionary<string, RDataValue> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, RDataValue>();
					TextAsset lTable = Resources.Load<TextAsset>(TABLE_RESOURCE);
					if (lTable != null)
					{
						foreach (string lLine in lTable.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
						{
							string[] lCells = lLine.Split('\t');
							s_Values[lCells[0]] = new RDataValue(lCells[1], lCells[2], lCells[3]);
						}
					}
				}
				return s_Values;
			}
		}

		public static RDataAddResult AddValue(string aGUID, RDataValue aValue)
		{
			if (string.IsNullOrEmpty(aGUID) || aValue == null)
			{
				return RDataAddResult.AddRefused;
			}
			if (Values.ContainsKey(aGUID))
			{
				return RDataAddResult.AlreadyExists;
			}
			Values.Add(aGUID, aValue);
			return RDataAddResult.Added;
		}

		public static bool TryGetValue(string aGUID, out RDataValue aValue)
		{
			return Values.TryGetValue(aGUID, out aValue);
		}
	}
}
