/*
 * Abstract Stream base with only a protected constructor; subclasses implement Stream's abstract
 * members.
 */
using System.IO;

namespace ObreVik.IO
{
    public abstract class CloseableStream : Stream
    {
        protected CloseableStream()
        {
        }
    }
}
