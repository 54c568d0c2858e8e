/*
 * A boss base raises OnInitPhase each time it leaves the pool, before the base pool exit runs, and
 * raises OnSwitchPhase whenever SwitchPhase is called. Either raise is skipped when nothing is
 * subscribed.
 */
using UnityEngine;
using System;
using BelmeZa;
 
public abstract class BossController : EnemyController
{
    #region Events
    public event Action OnInitPhase;
    public event Action OnSwitchPhase;
    #endregion

    #region Protected Methods
    protected void InitPhase()
    {
        if(OnInitPhase != null)
        {
            OnInitPhase();
        }
    }

    protected override void SwitchPhase()
    {
        if(OnSwitchPhase != null)
        {
            OnSwitchPhase();
        }
    }
    #endregion

    #region Private Methods
    public override void OnExitPool()
    {
        InitPhase();
        base.OnExitPool();
    }
    #endregion
}
