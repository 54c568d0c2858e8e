/*
 * Formats parts of a ConsolePlusEvent into a caller-supplied StringBuilder, one static method per
 * field, so a caller builds a line by calling them in the order it wants. Each method only
 * appends; field renderers such as level, thread and logger name end with a space so the next part
 * can follow directly. The location and stack-frame methods combine the class/method and file/line
 * helpers, and RenderStackFrames puts each frame on its own tab-indented line after whatever is
 * already written.
 */
using System.Text;
using BelmeZa;

namespace BelmeZa
{
    // ================================================================================
    public static class ConsolePlusRendering
    {
        #region public methods
        /* ======================================================================== */
        // Output the message
        public static void RenderLaidOutMessage(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // Appends the pre-formatted text as is, with no separator; ConsolePlusAlert uses it as
            // the first part of each stored entry.
            aOutput.Append( aLogEvt.LaidOutMessage);
        }
        /* ======================================================================== */
        // Output the time of the message in ms
        public static void RenderTimeStamp_ms(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // A time of 1250 gives "1250ms ".
            aOutput.Append(aLogEvt.TimeStamp_ms).Append("ms ");
        }
        /* ======================================================================== */
        // Output the thread name of the message
        public static void RenderThreadName(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // A thread named Main gives "[Main] ".
            aOutput.Append("[").Append(aLogEvt.ThreadName).Append("] ");
        }
        /* ======================================================================== */
        // Output the type of the message
        public static void RenderLevel(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // Goes through LevelDisplayName, so an out-of-range level throws here.
            aOutput.Append(aLogEvt.LevelDisplayName).Append(" ");
        }
        /* ======================================================================== */
        // Output the logger name of the message
        public static void RenderLoggerName(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            aOutput.Append( aLogEvt.LoggerName).Append(" ");
        }
        /* ======================================================================== */
        // Output the location information of the message
        public static void RenderLocationInfo(StringBuilder aOutput, ConsolePlusEvent aLogEvt, bool aShowClassAndMethodNames = true, bool aShowFileNameAndLineNumber = true)
        {
            // Writes nothing when both flags are false. With both true, for Foo.Bar in Foo.cs at
            // 42, the output is "[in Foo.Bar() (Foo.cs:42)] "; with only the file flag it is "[in
            // (Foo.cs:42)] ".
            if((aShowClassAndMethodNames | aShowFileNameAndLineNumber) == true)
            {
                aOutput.Append("[in ");

                if(aShowClassAndMethodNames == true)
                {
                    RenderClassAndMethodNames(aOutput, aLogEvt);
                    // The space is added only when the file part follows, so a class-only result
                    // reads "[in Foo.Bar()] ".
                    if(aShowFileNameAndLineNumber == true)
                    {
                        aOutput.Append(" ");
                    }
                }

                if(aShowFileNameAndLineNumber == true)
                {
                    aOutput.Append("(");
                    RenderFileNameAndLineNumber(aOutput, aLogEvt);
                    aOutput.Append(")");
                }
                aOutput.Append("] ");
            }
        }
        /* ======================================================================== */
        // Output the item of the stack trace and the message
        public static void RenderStackFrameItem(StringBuilder aOutput, StackFrameItem aStackFrameItem, bool aShowClassAndMethodNames = true, bool aShowFileNameAndLineNumber = true)
        {
            // Same layout as RenderLocationInfo without the "[in " wrapper, using the frame's own
            // class and method, which get no "()"; with both flags false nothing is written.
            if(aShowClassAndMethodNames == true)
            {
                RenderClassAndMethodNames(aOutput, aStackFrameItem);
                if(aShowFileNameAndLineNumber == true)
                {
                    aOutput.Append(" ");
                }
            }

            if(aShowFileNameAndLineNumber == true)
            {
                aOutput.Append("(");
                RenderFileNameAndLineNumber(aOutput, aStackFrameItem);
                aOutput.Append(")");
            }
        }
        #endregion public methods

        #region private methods
        /* ======================================================================== */
        // Output the class and method name of the messages
        public static void RenderClassAndMethodNames(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // Dereferences LocationInformation, so the event must carry location data;
            // RenderLocationInfo has no check of its own.
            aOutput.Append(aLogEvt.LocationInformation.ClassName).Append(".").Append(aLogEvt.LocationInformation.MethodName).Append("()");
        }
        /* ======================================================================== */
        // Output the class and method name of the stack trace
        public static void RenderClassAndMethodNames(StringBuilder aOutput, StackFrameItem aStackFrameItem)
        {
            aOutput.Append(aStackFrameItem.ClassName).Append(".").Append(aStackFrameItem.MethodName);
        }
        /* ======================================================================== */
        // Output the file name and the line number of where the message is from
        public static void RenderFileNameAndLineNumber(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // Joins file and line with a colon, e.g. "Foo.cs:42", with the same non-null
            // requirement as the class and method overload.
            aOutput.Append(aLogEvt.LocationInformation.FileName).Append(":").Append(aLogEvt.LocationInformation.LineNumber);
        }
        /* ======================================================================== */
        // Output the file name and the line number of where the stack trace is from
        public static void RenderFileNameAndLineNumber(StringBuilder aOutput, StackFrameItem aStackFrameItem)
        {
            aOutput.Append(aStackFrameItem.FileName).Append(":").Append(aStackFrameItem.LineNumber);
        }
        /* ======================================================================== */
        // Output the message
        public static void RenderMessage(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // Starts a new line before the message text, so it sits below any prefix already
            // written.
            aOutput.AppendLine().Append(aLogEvt.RenderedMessage);
        }
        /* ======================================================================== */
        // Output the stack trace
        public static void RenderStackFrames(StringBuilder aOutput, ConsolePlusEvent aLogEvt, bool aShowClassAndMethodNames = true, bool aShowFileNameAndLineNumber = true)
        {
            // Each frame goes on a new line that begins with a tab, followed by e.g. "Foo.Bar
            // (Foo.cs:42)"; the flags pass through to every item, and LocationInformation must not
            // be null.
            foreach(StackFrameItem sfi in aLogEvt.LocationInformation.StackFrames)
            {
                aOutput.AppendLine().Append("\t");
                RenderStackFrameItem(aOutput, sfi, aShowClassAndMethodNames, aShowFileNameAndLineNumber);
            }
        }
        /* ======================================================================== */
        // Output the domain, user name and identity of the message
        public static void RenderDomain(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            // These three each write a label, the value and a space, e.g. "Domain: app ".
            aOutput.Append("Domain: ").Append(aLogEvt.Domain).Append(" ");
        }
        public static void RenderUserName(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            aOutput.Append("UserName: ").Append(aLogEvt.UserName).Append(" ");
        }
        public static void RenderIdentity(StringBuilder aOutput, ConsolePlusEvent aLogEvt)
        {
            aOutput.Append("Identity: ").Append(aLogEvt.Identity).Append(" ");
        }
        #endregion private methods
    } // class
// ================================================================================
} // namespace BelmeZa
