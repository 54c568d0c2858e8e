/*
 * Checks that `CommandQueue` runs its commands in order, skips commands whose condition is false,
 * and stops at the first failure. A command ends either through the `Command` it receives or
 * through `CommandQueue.CommandCompleted`. `OnCommandQueueCompleted` reports the final result
 * once.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using Xunit;

public class Part006Tests
{
    [Fact]
    public void CommandQueueRunsInOrderAndSkipsFalseConditions()
    {
        var queue = new CommandQueue();
        var ran = new List<string>();
        var results = new List<bool>();
        queue.OnCommandQueueCompleted += results.Add;
        queue.AddCommand(c => { ran.Add("a"); c.CommandCompleted(true); });
        // The condition returns false, so this command never runs and the queue moves straight on
        // to "b".
        queue.AddCommand(() => false, c => ran.Add("skipped"));
        // This command never reports completion itself, so the queue stays on it after `Start`.
        queue.AddCommand(c => ran.Add("b"));
        queue.Start();
        // "b" is still running until it reports completion through the queue.
        Assert.Equal(new[] { "a", "b" }, ran);
        Assert.Empty(results);
        // Completing through the queue finishes "b", the last command, so the event fires with
        // true and the queue empties.
        queue.CommandCompleted(true);
        Assert.Equal(new[] { true }, results);
        Assert.True(queue.IsEmpty);
    }

    [Fact]
    public void CommandQueueStopsOnFirstFailure()
    {
        var queue = new CommandQueue();
        var ran = new List<string>();
        var results = new List<bool>();
        Command first = null;
        queue.OnCommandQueueCompleted += results.Add;
        queue.AddCommand(c => { first = c; ran.Add("a"); c.CommandCompleted(false); });
        queue.AddCommand(c => ran.Add("b"));
        queue.Start();
        Assert.Equal(new[] { "a" }, ran);
        Assert.Equal(new[] { false }, results);
        // A late completion from the finished command changes nothing; the queue has no current step.
        first.CommandCompleted(true);
        Assert.Equal(new[] { false }, results);
        // With no current command, completing through the queue throws.
        Assert.Throws<InvalidOperationException>(() => queue.CommandCompleted(true));
    }
}
