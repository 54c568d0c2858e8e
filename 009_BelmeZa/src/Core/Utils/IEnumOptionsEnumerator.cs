/*
 * Enumerates an enum's option names and converts between those names and the enum's values.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelmeZa.Core.Utils
{
    public interface IEnumOptionsEnumerator : IEnumerator<string>
    {
        IEnumerable<string> GetNames();
        string GetName(object aValue);
        object Parse(string aInput, object aDefaultValue);
    }
}
