/*
 * Exposes the screen's pixel width and height through an interface.
 */
using BelmeZa;
using UnityEngine;

namespace BelmeZa
{
    public interface IScreenProvider
    {
        int width { get; }
        int height { get; }
    }
}
