/*
 * Declares track interfaces exposing one actor transform or a list of them, plus delegate
 * signatures for cutscene and shot event handlers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    public interface IActorTrack
    {
        Transform Actor { get; }
    }

    public interface IMultiActorTrack
    {
        List<Transform> Actors { get; }
    }

    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public delegate void ShotBeginsEventHandler(object sender, ShotEventArgs e);

    public delegate void ShotEndsEventHandler(object sender, ShotEventArgs e);
}
