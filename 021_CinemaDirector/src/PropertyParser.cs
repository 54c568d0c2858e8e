/*
 * Turns text of key=value lines into a dictionary. Windows line endings become \n and the text is
 * split into lines. Each line is dropped if it is empty or a comment, and otherwise matched
 * against the property pattern. The first value seen for a key is kept.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class PropertyParser{
	private const string COMMENT_TOKEN = "#";
	private const string EMPTY_CHAR = " ";
	private const string EOL_WIN = "\r\n";
	private const string EOL_UNIX = "\n";
	private const char EOL_SPLIT = '\n';
	/// <summary>
	/// A comment line has optional leading whitespace or non-word characters, then one or more '#'.
	/// </summary>
	private const string COMMENT_LINE_REGEX = @"^[\s\W]*#+(?<comment>[\w\s]*)";
	/// <summary>
	/// The key is everything before the first '=' and keeps its spaces. The value starts after '='
	/// with any leading spaces and ends after the first run of non-space characters plus trailing
	/// spaces. Example: 'k = a b' gives key 'k ' and value ' a '.
	/// </summary>
	private const string PROPERTY_LINE_REGEX = @"^(?<property>[\w\d\s]+)=(?<value>\s*[\w\d\S]+\s*)";
	
	public PropertyParser(){
		//do nothing
	}
    public static Dictionary<string, string> Parse(string aPropertyFileContent){
		Dictionary<string, string> rtnValue = new Dictionary<string, string>();
		
		aPropertyFileContent = aPropertyFileContent.Replace(EOL_WIN, EOL_UNIX);
        string[] parsedLines = aPropertyFileContent.Split(EOL_SPLIT);

        for (int lineIndex = 0, length = parsedLines.Length; lineIndex < length; ++lineIndex)
		{
            ParseLine(parsedLines[lineIndex], ref rtnValue);
		}
		
		return rtnValue;
	}
	
	private static void ParseLine(string aConfigLine, ref Dictionary<string, string> aParsedContent){
		if (string.IsNullOrEmpty(aConfigLine) || IsCommentLine ( aConfigLine ))
		{
			return;
		}

		if (!TryParsePropertyLine(aConfigLine, ref aParsedContent)){			
		}
	}
	
	private static bool TryParsePropertyLine(string aConfigLine, ref Dictionary<string, string> aParsedContent){
		Match _matchResult;
		if (IsPropertyLine(aConfigLine, out _matchResult)){
			string _propertyKey = _matchResult.Groups[1].Value;
			string _propertyValue = _matchResult.Groups[2].Value;
			
			string _isKeyExist = string.Empty;
			if(!aParsedContent.TryGetValue( _propertyKey, out _isKeyExist))
			{
                aParsedContent.Add(_propertyKey, _propertyValue);
			}
		}
		
		return _matchResult.Success;
	}
	
	private static bool IsCommentLine(string aConfigLine){
		Match _commentMatchResult = Regex.Match(aConfigLine, COMMENT_LINE_REGEX);
		if (_commentMatchResult.Success){
		}
		
		return _commentMatchResult.Success;
	}
	
	private static bool IsPropertyLine(string aConfigLine, out Match aMatchResult){
		aMatchResult = Regex.Match ( aConfigLine, PROPERTY_LINE_REGEX );
		return aMatchResult.Success;
	}
}
