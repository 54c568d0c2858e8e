/*
 * Holds one log message's level, optional tag, format and arguments, and builds the text only when
 * ToString is called.
 */
using System;

namespace BelmeZa.Logging
{
    public class LogItem
    {
        private const string TAGGED_FORMAT_STR = "{0}: {1}";

        public LogType Level;
        public string Tag;
        public string Format;
        public object[] Args;

        public LogItem()
        {
            Level = null;
            Tag = null;
            Format = null;
            Args = null;
        }

        public LogItem(LogType aLevel, string aTag, string aFormat, params object[] aArgs)
        {
            Level = aLevel;
            Tag = aTag;
            Format = aFormat;
            Args = aArgs;
        }

        public override string ToString()
        {
            if (String.IsNullOrEmpty(Tag))
            {
                return String.Format(Format, Args);
            }
            else
            {
                // Tagged text takes the form "Tag: message", and afterwards every doubled brace is
                // collapsed wherever it came from. Tag "Net" with message "a{{b" gives "Net: a{b",
                // while the untagged branch keeps "a{{b".
                return String.Format(TAGGED_FORMAT_STR, Tag, String.Format(Format, Args)).Replace("{{", "{").Replace("}}", "}");
            }
        }
    }
}
