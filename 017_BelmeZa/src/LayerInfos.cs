/*
 * Holds one screen layer's designer-editable settings: an id, a name and two input flags, with
 * properties wrapping the fields. Equality and hashing use the id alone, so entries with the same
 * id but different names or flags compare equal.
 */
namespace BelmeZa
{
	using System;
	using Extension.Dotnet;
	using CommonInterface.ScreenService;
	using Debug = UnityEngine.Debug;

	// Layers information editable by designer
	[System.Serializable]
	public class LayerInfos : ILayerInfos
	{
		public int m_LayerID = 0;
		public string m_LayerName = string.Empty;
		public bool m_InputOnTopOnly = true;
		public bool m_BlockInputs = true;
		
		//---

		public LayerInfos(int aLayerId)
		{
			m_LayerID = aLayerId;
		}

		//---

		public override bool Equals(object aOther)
		{
			// Null or any object that isn't a LayerInfos compares unequal.
			LayerInfos lOther = aOther as LayerInfos;
			if (lOther == null)
				return false;
			return this.Equals(lOther);
		}

		public bool Equals(LayerInfos aOther)
		{
			if (aOther == null)
				return false;

			if (System.Object.ReferenceEquals(this, aOther))
				return true;

			if (this.m_LayerID != aOther.m_LayerID)
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			// The id itself is the hash, which stays consistent with Equals because equal
			// instances always share an id.
			return this.m_LayerID;
		}

		//---

		public override string ToString()
		{
			return "[{0}] {1}: BlocksInputs={2}, InputOnTopOnly={3}".FormatExt(this.m_LayerID, this.m_LayerName, this.m_BlockInputs, this.m_InputOnTopOnly);
		}
		
		//---

		public int LayerId
		{
			// There is no setter, though the public m_LayerID field can still be changed directly.
			get
			{
				return this.m_LayerID;
			}
		}

		public string Name
		{
			get
			{
				return this.m_LayerName;
			}
			set
			{
				this.m_LayerName = value;
			}
		}

		public bool BlocksInputs
		{
			get
			{
				return this.m_BlockInputs;
			}
			set
			{
				this.m_BlockInputs = value;
			}
		}

		public bool InputOnTopOnly
		{
			get
			{
				return this.m_InputOnTopOnly;
			}
			set
			{
				this.m_InputOnTopOnly = value;
			}
		}
	}
}
