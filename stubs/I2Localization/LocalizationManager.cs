// Stand-in for the I2 Localization library (modified copy with a voice-over language): terms are looked up in the
// registered language sources for the current language; the chosen languages are kept in PlayerPrefs (a change is logged).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public const string ENGLISH_US = "en-US";
		public const string CHINESE_CN = "zh-CN";
		private const string ENGLISH_US_NAME = "English(UnitedStates)";
		private const string LANGUAGE_KEY = "I2 Language";
		private const string LANGUAGE_CODE_KEY = "I2 Language Code";
		private const string LANGUAGE_VO_KEY = "I2 Language VO";
		private const string LANGUAGE_CODE_VO_KEY = "I2 Language Code VO";

		private static readonly List<LanguageSource> s_Sources = new List<LanguageSource>();
		private static bool s_SourcesLoaded;

		/// The chosen language; until one is chosen, the sources' language matching the system's, else their first, else
		/// English (United States).
		public static string CurrentLanguage
		{
			get { return PlayerPrefs.GetString(LANGUAGE_KEY, DefaultLanguage().Name); }
			set { SetLanguage(Languages().FirstOrDefault(l => l.Name == value)); }
		}

		public static string CurrentLanguageCode
		{
			get { return PlayerPrefs.GetString(LANGUAGE_CODE_KEY, DefaultLanguage().Code); }
			set { SetLanguage(Languages().FirstOrDefault(l => l.Code == value)); }
		}

		/// The voice-over language, the written one until set.
		public static string CurrentLanguageVO
		{
			get { return PlayerPrefs.GetString(LANGUAGE_VO_KEY, CurrentLanguage); }
			set { PlayerPrefs.SetString(LANGUAGE_VO_KEY, value); }
		}

		public static string CurrentLanguageCodeVO
		{
			get { return PlayerPrefs.GetString(LANGUAGE_CODE_VO_KEY, CurrentLanguageCode); }
			set { PlayerPrefs.SetString(LANGUAGE_CODE_VO_KEY, value); }
		}

		public static bool IsFullEnglishUser()
		{
			return CurrentLanguageCode == ENGLISH_US && CurrentLanguageCodeVO == ENGLISH_US;
		}

		public static bool IsFullChineseUser()
		{
			return CurrentLanguageCode == CHINESE_CN && CurrentLanguageCodeVO == CHINESE_CN;
		}

		/// Every written language has its own voice-over language.
		public static string GetVOFromWrittenLanguageCode(string aLanguage)
		{
			return aLanguage;
		}

		/// Null when no source holds the term.
		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0)
		{
			string lTranslation;
			return TryGetTermTranslation(Term, out lTranslation) ? lTranslation : null;
		}

		public static bool TryGetTermTranslation(string Term, out string Translation)
		{
			string lLanguage = CurrentLanguage;
			foreach (LanguageSource lSource in Sources())
			{
				int lIndex = lSource.mLanguages.FindIndex(l => l.Name == lLanguage);
				TermData lTerm = lIndex < 0 ? null : lSource.mTerms.Find(t => t.Term == Term);
				if (lTerm != null)
				{
					Translation = lIndex < lTerm.Languages.Length ? lTerm.Languages[lIndex] : string.Empty;
					return true;
				}
			}
			Translation = null;
			return false;
		}

		public static List<string> GetAllLanguages()
		{
			return Languages().Select(l => l.Name).Distinct().ToList();
		}

		public static bool HasLanguage(string Language)
		{
			return Languages().Any(l => l.Name == Language);
		}

		public static void RegisterExternalSource(LanguageSource aSource)
		{
			Sources();
			if (aSource != null && !s_Sources.Contains(aSource))
				s_Sources.Add(aSource);
		}

		/// Drops the loaded translations; UpdateSources and the sources registered again bring them back.
		public static void DeleteCurrentLanguage()
		{
			s_Sources.Clear();
		}

		/// Registers the sources of the scene and the one in Resources ("I2Languages").
		public static void UpdateSources()
		{
			s_SourcesLoaded = true;
			s_Sources.RemoveAll(s => s == null);
			GameObject lResource = Resources.Load<GameObject>("I2Languages");
			IEnumerable<LanguageSource> lFound = UnityEngine.Object.FindObjectsOfType<LanguageSource>();
			if (lResource != null)
				lFound = lFound.Concat(new[] { lResource.GetComponent<LanguageSource>() });
			foreach (LanguageSource lSource in lFound)
				RegisterExternalSource(lSource);
		}

		/// Sources whose objects were destroyed are dropped and the sources found again.
		private static List<LanguageSource> Sources()
		{
			if (!s_SourcesLoaded || s_Sources.RemoveAll(s => s == null) > 0)
				UpdateSources();
			return s_Sources;
		}

		private static IEnumerable<LanguageData> Languages()
		{
			return Sources().Where(s => s != null).SelectMany(s => s.mLanguages);
		}

		private static LanguageData DefaultLanguage()
		{
			string lSystem = Application.systemLanguage.ToString();
			return Languages().FirstOrDefault(l => l.Name.StartsWith(lSystem, StringComparison.Ordinal))
				?? Languages().FirstOrDefault()
				?? new LanguageData { Name = ENGLISH_US_NAME, Code = ENGLISH_US };
		}

		private static void SetLanguage(LanguageData aLanguage)
		{
			if (aLanguage == null)
				return;
			PlayerPrefs.SetString(LANGUAGE_KEY, aLanguage.Name);
			PlayerPrefs.SetString(LANGUAGE_CODE_KEY, aLanguage.Code);
			Debug.Log("I2 Localization: language " + aLanguage.Code);
		}
	}
}
