/*
 * Marks a property or method as a cheat with a category and title, or as the validation of the
 * cheat with that same category and title.
 */
using System;

namespace BelmeZa
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
    public class CheatAttribute : Attribute
    {
        protected string category = string.Empty;
        protected string title = string.Empty;

        protected bool isValidation;
        /// <summary>
        /// When set, this array replaces the cheat's parameter values and is passed as it is
        /// whenever the cheat is invoked.
        /// </summary>
        protected object[] defaultParams;

        public string Category
        {
            get { return category; }
        }

        public string Title
        {
            get { return title; }
        }

        public bool Validation
        {
            get { return isValidation; }
        }

        public object[] DefaultParams
        {
            get { return defaultParams; }
        }

        public CheatAttribute(string aCategory, string aTitle,bool aIsValidation = false, object[] aDefaultParams = null)
        {
            category = aCategory;
            title = aTitle;
            isValidation = aIsValidation;
            defaultParams = aDefaultParams;
        }
    }
}
