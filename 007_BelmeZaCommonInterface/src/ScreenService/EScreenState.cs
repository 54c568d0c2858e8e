/*
 * Flag set of screen lifecycle states; the values are powers of two, so states combine, for
 * example Loaded|Visible is 18.
 */
using System;

namespace BelmeZa.CommonInterface.ScreenService
{
    [Flags]
    public enum EScreenState
    {
        None = 0,
        Loading = 1,
        Loaded = 2,
        Created = 4,
        AddedToLayer = 8,
        Visible = 16,
        Hidden = 32,
        Destroyed = 64
    }
}
