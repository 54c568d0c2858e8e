using System;
using UnityEngine;
using BelmeZa;

/// <summary>
/// A combat's intro: the combat manager plays it, spawns the knight at KnightStartPos once the
/// pre-spawn part is done, then has it move the knights until the sequence completes.
/// </summary>
public abstract class AbstractIntroSequence : MonoBehaviour
{
    public RData DataToPreload;
    public Transform KnightStartPos;

    public event Action OnPreKnightSpawnSequenceDone;
    public event Action OnSequenceCompleted;

    public bool HasDataToPreload()
    {
        return !RData.IsNullOrEmpty(DataToPreload);
    }

    public virtual RData PreloadData()
    {
        return DataToPreload;
    }

    public virtual void Play()
    {
    }

    public virtual void PlayMoveKnights()
    {
    }

    protected void NotifyOnPreKnightSpawnSequenceDone()
    {
        if (OnPreKnightSpawnSequenceDone != null)
        {
            OnPreKnightSpawnSequenceDone();
        }
    }

    protected void NotifyOnSequenceCompleted()
    {
        if (OnSequenceCompleted != null)
        {
            OnSequenceCompleted();
        }
    }
}
