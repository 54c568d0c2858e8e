// Stand-in for the I2 Localization library: a source of translations (its languages and, per term, one translation per
// language), filled from its asset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class LanguageSource : MonoBehaviour
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		public List<TermData> mTerms = new List<TermData>();
	}

	[Serializable]
	public class LanguageData
	{
		public string Name;
		public string Code;
	}

	[Serializable]
	public class TermData
	{
		public string Term;
		/// One translation per language of the source, in the source's language order.
		public string[] Languages = new string[0];
	}
}
