using System;

namespace BelmeZa
{
	/// <summary>
	/// Growable array that keeps its storage when shrunk, so meshes rebuilt every frame reuse it.
	/// ToArray hands out that storage itself, which may be longer than Length.
	/// </summary>
	public class OptiList<T>
	{
		private T[] m_Items = new T[0];
		private int m_Length;
		private readonly bool m_CreateItems;

		/// <summary>
		/// With aCreateItems, slots of a reference type are filled with new instances as the list
		/// grows.
		/// </summary>
		public OptiList() : this(true)
		{
		}

		public OptiList(bool aCreateItems)
		{
			m_CreateItems = aCreateItems && !typeof(T).IsValueType;
		}

		public int Length
		{
			get { return m_Length; }
		}

		public T this[int aIndex]
		{
			get { return m_Items[aIndex]; }
			set { m_Items[aIndex] = value; }
		}

		public void Resize(int aSize)
		{
			if (aSize > m_Items.Length)
			{
				int oldSize = m_Items.Length;
				Array.Resize(ref m_Items, Math.Max(aSize, oldSize * 2));
				for (int i = oldSize; m_CreateItems && i < m_Items.Length; i++)
				{
					m_Items[i] = Activator.CreateInstance<T>();
				}
			}
			m_Length = aSize;
		}

		public T[] ToArray()
		{
			return m_Items;
		}
	}
}
