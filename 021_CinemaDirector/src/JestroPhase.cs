using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base phase: each action counts down its cooldown, and any that are ready go on a queue that runs
/// one per update while the boss is idle or fleeing.
/// </summary>
public class JestroPhase
{
    protected List<JestroActionData> mActions = new List<JestroActionData>();
    protected Jestro mJestro;

    //When an action cooldown is lesser than 0, the action to enter the stack. 
    //The action's cooldown is then updated back to it's starting value.
    protected List<ENEMY_STATE> mStateStack = new List<ENEMY_STATE>();

    #region IPhase interface
    public virtual void Init(Jestro aRef)
    {
        mJestro = aRef;
        // Destroy must unsubscribe, or a replaced phase would keep resetting cooldowns.
        mJestro.EnterIdle += OnEnterIdle;
    }

    public virtual void Destroy()
    {
        mJestro.EnterIdle -= OnEnterIdle;
        mJestro = null;
    }

    public virtual void SummonEnemies(Vector3 aSpawnPos)
    {

    }
    #endregion

    #region Callbacks
    protected void OnEnterIdle()
    {
        //Update cooldowns at launch
        for (int i = 0; i < mActions.Count; i++)
        {
            // Only expired actions are reset, so an action that was queued but not yet run starts
            // its cooldown again when idle begins.
            if (mActions[i].TimeLeft <= 0f)
            {
                mActions[i].TimeLeft = mActions[i].Cooldown;
            }
        }
    }
    #endregion

    #region Update
    public void Update()
    {
        //Check if he can cast
        if (mJestro.CompareState(CHARACTER_STATE.IDLE) || mJestro.CompareState(ENEMY_STATE.FLEE))
        {
            if (!mJestro.CompareState(ENEMY_STATE.KO) && !mJestro.IsPaused)
            {
                //Check if he can spawn enemy
                for (int i = 0; i < mActions.Count; i++)
                {
                    //Cooldown
                    mActions[i].RunCooldown();

                    //If cooldown has passed and all conditions are met, add to stack
                    if (mActions[i].TimeLeft <= 0f)
                    {
                        // An action whose TimeLeft is still at or below 0 can be queued again on
                        // every frame until OnEnterIdle resets it, so the queue may hold
                        // duplicates.
                        mStateStack.Add((ENEMY_STATE)mActions[i].State);                        
                    }
                }

                //Launch first action in the stack
                if (mStateStack.Count != 0)
                {
                    // Only the first queued action starts each frame; the rest wait for the boss
                    // to return to idle or flee.
                    mJestro.SetState(mStateStack[0]);
                    mStateStack.RemoveAt(0);
                }
            }
        }
    }
    #endregion
}
