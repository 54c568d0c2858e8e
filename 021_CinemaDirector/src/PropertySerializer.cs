/*
 * Writes a string dictionary as key=value lines, either to a string or to a file in an existing
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System;

public class  PropertySerializer
{
	private const string NAME_VALUE_SEPERATOR = "=";
	private const string EOL = "\n";
	private const string FILE_PATH_FORMAT = "{0}/{1}";

	public PropertySerializer()
    {
    }

	/// <summary>
	/// Pairs come out in the dictionary's enumeration order, each followed by a newline; an empty
	/// dictionary gives an empty string.
	/// </summary>
	public static string SerializePropertiesToText(Dictionary<string, string> aProperties)
	{
		string text = string.Empty;

		foreach(KeyValuePair<string, string> pair in aProperties)
		{
			text += pair.Key;
			text += NAME_VALUE_SEPERATOR;
			text += pair.Value;
			text += EOL;
		}

		return text;
	}

	/// <summary>
	/// Returns true only when the text was written. It returns false if the folder does not exist,
	/// if the file exists and aReplaceExistingFile is false, or if the write throws. The file path
	/// is the folder and the name joined with a slash.
	/// </summary>
	public static bool SerializePropertiesToTextFile(Dictionary<string, string> aProperties, string aAbsoluteFolderPath, string aFileName, bool aReplaceExistingFile = false)
	{
        bool fileCreated = false;

		string absoluteFilePath = string.Format(FILE_PATH_FORMAT, aAbsoluteFolderPath, aFileName);
		string textifiedProperties = SerializePropertiesToText(aProperties);
        if (Directory.Exists(aAbsoluteFolderPath))
        {
            fileCreated = aReplaceExistingFile;
            if (File.Exists(absoluteFilePath))
            {
                if (aReplaceExistingFile)
                {
                    File.Delete(absoluteFilePath);
                }
            }
            else
            {
                fileCreated = true;
            }
            if (fileCreated)
            {
                try
                {
                    File.WriteAllText(absoluteFilePath, textifiedProperties);
                }
                catch (Exception)
                {
                    fileCreated = false;
                }
            }
        }
		
		return fileCreated;
	}
}
