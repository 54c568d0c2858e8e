/*
 * Returns the app version as a System.Version parsed from the fixed string "3.0.1". If parsing
 * fails, an error is logged through LEGOSDK's Log and the exception is rethrown.
 */
using static LEGO.LEGOSDK;
using System;

namespace LEGO.CoreSDK
{
    public static class ApplicationVersion
    {
        public static Version Version()
        {
            try
            {
                // Each call parses the string again and returns a new object.
                return new Version("3.0.1");
            }
            catch (Exception error)
            {
                Log.Error(
                    "Failed to convert Version Number: '3.0.1' into a valid version. See https://msdn.microsoft.com/en-us/library/y0hf9t2e(v=vs.110).aspx for how to create a valid version string.");

                throw error;
            }
        }
    }
}
