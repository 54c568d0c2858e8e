// Stand-in for the publisher SDK core: Initialize downloads the application configuration from the URL it is given (its
// raw JSON stays "{}" when that fails); the policy pages close as soon as shown.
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
			CoreConfiguration lConfig = new CoreConfiguration();
			aConfigure(lConfig);
			WWW lRequest = new WWW(lConfig.ApplicationConfigurationURL);
			if (string.IsNullOrEmpty(lRequest.error)) ApplicationConfigurationService.ApplicationConfiguration.RawJson = lRequest.text;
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
