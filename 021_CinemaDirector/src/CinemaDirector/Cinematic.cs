/*
 * Defines enums for when a cinematic may play, whether state is reverted or finalized afterwards,
 * and how playback starts.
 */
namespace CinemaDirector
{
    #region Enumerations

    public enum PlaybackMode
    {
        Disabled = 0,
        Runtime = 1,
        EditMode = 2,
        RuntimeAndEdit = 3,
    }

    public enum RevertMode
    {
        Revert = 0,
        Finalize = 1,
    }

    public enum StartMethod
    {
        OnStart = 0,
        OnTrigger = 1,
        None = 2,
    }

    #endregion Enumerations
}
