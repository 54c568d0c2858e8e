// Stand-in for the publisher SDK core: no service is reached, so the app configuration it would download is empty and the
// policy pages close as soon as shown.
using System;
using LEGO.CoreSDK;
using UnityEngine;

namespace LEGO
{
	public static class LEGOSDK
	{
		public static Modules Modules { get; } = new Modules();

		public static void Initialize(Action<CoreConfiguration> aConfigure)
		{
			aConfigure(new CoreConfiguration());
		}

		public static class Log
		{
			public static LogLevel LogLevel { get; set; }

			public static void Error(string aMessage) { Debug.LogError(aMessage); }
		}

		public static class Policies
		{
			public static void Show(Action aOnClosed, Color aBackground, Color aForeground) { aOnClosed(); }
		}

		public static class ApplicationConfigurationService
		{
			public static ApplicationConfiguration ApplicationConfiguration { get; } = new ApplicationConfiguration();
		}
	}

	/// The SDK's modules, handed to each module's accessor.
	public class Modules { }

	public class ApplicationConfiguration
	{
		public string RawJson = "{}";
	}
}

namespace LEGO.CoreSDK
{
	public enum LogLevel { Trace }

	public class CoreConfiguration
	{
		public string ApplicationConfigurationURL;
		public string[] SupportedLocales;
		public string FallbackLocale;
	}
}
