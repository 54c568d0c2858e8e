/*
 * Tags a method as the validation for a named cheat category; the manager keeps it only if it
 * returns bool and takes no parameters.
 */
using System;

namespace BelmeZa
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CheatCategory : Attribute
    {
        protected string name = string.Empty;

        protected bool isValidation;

        public string Name
        {
            get { return name; }
        }

        public bool Validation
        {
            get { return isValidation; }
        }

        public CheatCategory(string aName, bool aIsValidation = true)
        {
            name = aName;
            isValidation = aIsValidation;
        }
    }
}
