/*
 * Entry point for screens: gets a handle from IRData, sync or async, or from an existing IScreen,
 * and finds the top screen overall or on a named layer, optionally filtered by screen type T.
 */
using System;
using BelmeZa.CommonInterface.RData;


namespace BelmeZa.CommonInterface.ScreenService
{
    public interface IScreenService
    {
        bool IsReady { get; }

        event Action<Exception> Exception;

        IScreenHandle GetScreen(IRData aScreen);

        IScreenHandle GetScreen(IScreen aScreen);

        IScreenHandle GetScreenAsync(IRData aScreen);

        IScreenHandle GetScreenOnTop();

        IScreenHandle GetScreenOnTop<T>() where T : class, IScreen;

        IScreenHandle GetScreenOnTop(string aLayerName);

        IScreenHandle GetScreenOnTop<T>(string aLayerName) where T : class, IScreen;
    }
}
