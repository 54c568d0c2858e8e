using System;

/// <summary>
/// A cutscene the player has seen; an entry is made when it is first watched.
/// </summary>
[Serializable]
public class WatchedCutscene
{
    public ECutscene cutscene;
    public bool watched;

    public WatchedCutscene()
    {
    }

    public WatchedCutscene(ECutscene aCutscene)
    {
        cutscene = aCutscene;
        watched = true;
    }
}
