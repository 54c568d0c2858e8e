/*
 * Contract for a display that takes cheat methods and categories and can hide or show its content.
 */
using System.Collections.Generic;

namespace BelmeZa
{
    public interface IDisplayCheat
    {
        void SetContent(List<AbstractCheatManager.MethodCheat> aMethodes);
        void SetCategories(List<AbstractCheatManager.CategoryCheat> aCategories);
        void HideContent();
        void ShowContent();
    }
}
