/*
 * Thin static wrappers over System.Environment for folder paths, environment variables and the
 * command line.
 */
using System;
using UnityEngine;


namespace ObreVik
{
	public class EnvironmentUtils
	{
		public static string GetFolderPath(string aSpecialFolderName) {
			// The name is matched case-insensitively against Environment.SpecialFolder, so
			// "mydocuments" resolves to MyDocuments; an unknown name makes Enum.Parse throw
			// ArgumentException.
			return Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), aSpecialFolderName, true));
		}

		public static string GetVariable(string aName)
		{
			return GetVariable(aName, EnvironmentVariableTarget.Process);
		}

		public static string GetVariable(string aName, EnvironmentVariableTarget aTarget)
		{
			return Environment.GetEnvironmentVariable(aName, aTarget);
		}

		public static string[] GetCommandLineArgs()
		{
			return Environment.GetCommandLineArgs();
		}

	}
}
