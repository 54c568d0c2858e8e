using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A cheat that also runs from the keyboard: Key pressed while the manager's two modifier keys
    /// are held.
    /// </summary>
    public class CheatKeyCodeAttribute : CheatAttribute
    {
        protected KeyCode key;

        public KeyCode Key
        {
            get { return key; }
        }

        public CheatKeyCodeAttribute(string aCategory, string aTitle, KeyCode aKey, object[] aDefaultParams = null)
            : base(aCategory, aTitle, false, aDefaultParams)
        {
            key = aKey;
        }
    }
}
