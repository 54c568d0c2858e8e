/*
 * Wraps an existing dictionary without copying it, so any change made through the wrapped instance
 * is visible here.
 */
using System;
using System.Collections.Generic;

namespace ObreVik
{
	/// <summary>
	/// A simple, lightweight read-only wrapper for dictionaries.
	/// </summary>
	public class ReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Owned by the caller; this class only reads it.
		/// </summary>
		private readonly IDictionary<TKey, TValue> m_Dictionary;

		public ReadOnlyDictionary(IDictionary<TKey, TValue> aDictionary)
		{
			// Rejecting null here lets every member below use the field without a check.
			if (aDictionary == null) {
				throw new ArgumentNullException("aDictionary");
			}
			m_Dictionary = aDictionary;
		}

		public void Add(TKey aKey, TValue aValue)
		{
			// Every mutating member, the two Add overloads, both Remove overloads, Clear and the
			// indexer setter, throws NotSupportedException.
			throw new NotSupportedException();
		}

		public bool ContainsKey(TKey aKey)
		{
			return m_Dictionary.ContainsKey(aKey);
		}

		public bool Remove(TKey aKey)
		{
			throw new NotSupportedException();
		}

		public bool TryGetValue(TKey aKey, out TValue aValue)
		{
			return m_Dictionary.TryGetValue (aKey, out aValue);
		}

		public TValue this[TKey aKey]
		{
			// A missing key fails the same way the wrapped dictionary fails; use TryGetValue to
			// avoid that.
			get { return m_Dictionary [aKey]; }
			set { throw new NotSupportedException(); }
		}

		public ICollection<TKey> Keys
		{
			// Returns the wrapped dictionary's own key collection, not a copy.
			get { return m_Dictionary.Keys; }
		}

		public ICollection<TValue> Values
		{
			get { return m_Dictionary.Values; }
		}

		public void Add(KeyValuePair<TKey, TValue> aPair)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(KeyValuePair<TKey, TValue> aKeyValuePair)
		{
			return m_Dictionary.Contains (aKeyValuePair);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] aArray, int aArrayIndex)
		{
			m_Dictionary.CopyTo (aArray, aArrayIndex);
		}

		public bool Remove(KeyValuePair<TKey, TValue> aKeyValuePair)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return m_Dictionary.GetEnumerator();
		}

		/// <summary>
		/// The non-generic enumerator delegates to the generic one, so both walk the wrapped
		/// dictionary in the same order.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count
		{
			get { return m_Dictionary.Count; }
		}

		public bool IsReadOnly
		{
			// Always true, whether or not the wrapped dictionary is writable.
			get { return true; }
		}
	}
}
