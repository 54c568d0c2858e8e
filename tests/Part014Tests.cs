/*
 * Checks pooling through `PoolManager` groups: pools load over frames, lend and take back
 * instances, and follow the rules for duplicate options, growth and removal. `PoolProbe` counts
 * the `IPoolableObject` callbacks on each instance.
 */
using System;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part014Tests : IDisposable
{
    public class PoolProbe : MonoBehaviour, IPoolableObject
    {
        public int m_Exits, m_Enters;
        public void OnEnterPool() { m_Enters++; }
        public void OnExitPool() { m_Exits++; }
    }

    /// <summary>
    /// Both tests use this one resource id, each in its own group.
    /// </summary>
    static readonly RData Fx = new RData("Pool", "PooledFx", typeof(GameObject));

    public void Dispose() { EngineLoop.Reset(); }

    [Fact]
    public void PoolGroupLoadsPoolsAndLendsInstances()
    {
        PoolGroup group = PoolManager.Instance.GetPoolGroup("Fx");
        // Asks for 2 instances with the non-growing option. The 10 is only a cap, so 2 are made.
        group.AddPool(Fx, 2, new BasicPoolOption(typeof(BasicPool), false, 10));
        PoolGroup loaded = null;
        group.Load(g => loaded = g);
        // Loading finishes only after two frames, and then the callback receives the group.
        EngineLoop.Step(2);
        Assert.Same(group, loaded);
        Assert.True(group.IsLoaded);

        GameObject first = group.GetInstance(Fx, new Vector3(1f, 2f, 3f), Quaternion.identity);
        GameObject second = group.GetInstance(Fx);
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(1f, 2f, 3f), first.transform.position);
        // Lending an instance calls `OnExitPool` once and places it at the given position.
        Assert.Equal(1, first.GetComponent<PoolProbe>().m_Exits);
        Assert.NotSame(first, second);
        // The pool does not grow past what it loaded.
        Assert.Null(group.GetInstance(Fx));

        // Releasing calls `OnEnterPool` and deactivates the instance. The freed instance is the
        // next one lent.
        group.ReleaseInstance(first);
        Assert.False(first.activeSelf);
        Assert.Equal(1, first.GetComponent<PoolProbe>().m_Enters);
        Assert.Same(first, group.GetInstance(Fx));

        // Taking back every lent instance leaves both available again.
        group.RetreiveAllInstances();
        IPool pool;
        Assert.True(group.GetPool(Fx, out pool));
        Assert.Equal(2, ((BasicPool)pool).AvailableCount);
    }

    [Fact]
    public void PoolOptionsRules()
    {
        PoolGroup group = PoolManager.Instance.GetPoolGroup("Rules");
        // 5 are requested but the option caps loading at 3, and this pool may grow.
        IPool pool = group.AddPool(Fx, 5, new BasicPoolOption(typeof(BasicPool), true, 3));
        // The same id with equal options is kept once; with other options it is refused.
        Assert.Null(group.AddPool(Fx, 5, new BasicPoolOption(typeof(BasicPool), true, 3)));
        // `AddPool` without options differs from the stored options, so it throws.
        Assert.Throws<ArgumentException>(() => group.AddPool(Fx, 5));
        group.Load();
        EngineLoop.Step(2);

        // At most three are made on load; a growing pool makes more when none is left.
        Assert.Equal(3, ((BasicPool)pool).AvailableCount);
        for (int i = 0; i < 4; i++)
        {
            // Three instances come from the pool and the fourth is created because the pool grows.
            Assert.NotNull(group.GetInstance(Fx, true));
        }
        // The grown instance is lent out, so none are left available.
        Assert.Equal(0, ((BasicPool)pool).AvailableCount);

        // Removing the pool destroys its instances, which only disappear after the next frame.
        group.RemovePool(Fx);
        EngineLoop.Step();
        Assert.False(group.HasPool(Fx));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PoolProbe>());
    }
}
