using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity coroutines involving timers on the other hand, should use these timers.
/// The class supports serialization, so if the user were to close the game and reopen
/// it some time later, it would properly restore the timer's state and continue where it left off.
/// </summary>
public class PersistentTimer
{
	public bool Ongoing;
	public TimeSpan Duration;

	private DateTime mStartTime;
	private string mTimerName;

	public event Action<PersistentTimer> OnTimerCompleted;

	public List<string> m_MethodList = new List<string>();

	public PersistentTimer(string aTimerName)
	{
		mTimerName = aTimerName;
	}

	public virtual void Reset()
	{
		Ongoing = false;
		mStartTime = DateTime.MinValue;
		Duration = TimeSpan.Zero;
	}

	public virtual void Start(TimeSpan duration)
	{
		DateTime now = UnbiasedTime.Instance.Now();
		// Start is ignored while a timer is ongoing, so call Reset first to restart it with a new
		// duration.
		if (false == Ongoing)
		{
			Ongoing = true;
			mStartTime = now;
			Duration = duration;
		}
	}
	
	/// <summary>
	/// Complete clears Ongoing but keeps the start time and duration, so RemainingTime turns
	/// negative once Duration has elapsed.
	/// </summary>
	public virtual void Complete()
	{
		Ongoing = false;
		if (OnTimerCompleted != null)
		{
			OnTimerCompleted(this);
		}
	}

	public string TimerName { get { return mTimerName; } }
	public TimeSpan Elapsed { get { return UnbiasedTime.Instance.Now() - mStartTime; } }
	public float Progress { get { return Mathf.Clamp(Elapsed.Ticks / (float)Duration.Ticks, 0.0f, 1.0f); } }
	public TimeSpan RemainingTime { get { return Duration - Elapsed; } }
	public DateTime StartTime { get { return mStartTime; } set { mStartTime = value; } }
	public DateTime CompletionTime { get { return mStartTime + Duration; } }
	/// <summary>
	/// This is based only on clock time, not on Ongoing.
	/// </summary>
	public bool IsComplete { get { return Elapsed >= Duration; } }

	public void ReadBinary(BinaryReader aInput, int aVersion)
	{
		// The fields are read as Ongoing, then duration ticks, then start time as DateTime binary,
		// and the writer must use the same order.
		OptimizedSerialization.OptzSerializer<bool>.Read(aInput, out Ongoing);
	
		long ticks;
		OptimizedSerialization.OptzSerializer<long>.Read(aInput, out ticks);
		long time;
		OptimizedSerialization.OptzSerializer<long>.Read(aInput, out time);
		mStartTime = DateTime.FromBinary(time);
		Duration = TimeSpan.FromTicks(ticks);
	}

	/// <summary>
	/// Identity is the timer name only, and GetHashCode agrees with that.
	/// </summary>
	public override bool Equals (object aObject)
	{
		if (aObject == null)
		{
			return false;
		}

		PersistentTimer lPTimer = aObject as PersistentTimer;
		return lPTimer != null && mTimerName == lPTimer.TimerName;
	}
	
	public override int GetHashCode ()
	{
		return mTimerName.GetHashCode ();
	}
}
