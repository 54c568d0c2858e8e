using System.IO;

namespace ObreVik.IO
{
    public static class StreamUtils
    {
        /// <summary>
        /// Closes the stream; a null stream is ignored.
        /// </summary>
        public static void CloseStream(Stream aStream)
        {
            if (aStream != null)
                aStream.Close();
        }
    }
}
