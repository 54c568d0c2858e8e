/*
 * Abstract TextWriter taking a format provider whose Close override does nothing, so Close no
 * longer calls Dispose.
 */
using System;
using System.IO;

namespace ObreVik.IO
{
    public abstract class CloseableTextWriter : TextWriter
    {
        protected CloseableTextWriter(IFormatProvider aFormatProvider) : base(aFormatProvider)
        {
        }

        public override void Close()
        {
        }
    }
}
