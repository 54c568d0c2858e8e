/*
 * Tests the movie clip runtime against libraries built in memory. Lookup, Armature and Library
 * assemble the name tables, bones, skins and animations. Each test then adds components, steps the
 * engine loop and checks clip state. Every log message is captured into m_Logs, so lifecycle
 * messages are checked in their exact order, and an exception shows up as an entry starting with
 * "Exception" followed by its stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorreZo;
using UnityEngine;
using Xunit;

public class Part002Tests : IDisposable
{
	readonly List<string> m_Logs = new List<string>();
	readonly Application.LogCallback m_Callback;

	public Part002Tests()
	{
		EngineLoop.Reset();
		m_Callback = (message, stack, type) => m_Logs.Add(type == LogType.Exception ? "Exception " + message + stack : message);
		Application.logMessageReceived += m_Callback;
	}

	public void Dispose()
	{
		// Removed before the reset, so messages logged while the engine is torn down are not
		// collected.
		Application.logMessageReceived -= m_Callback;
		EngineLoop.Reset();
	}

	static Dictionary<string, T> Lookup<T>(params string[] aNames)
	{
		// Each name maps to its position converted to T, e.g. Lookup<byte>("a", "b") gives a → 0
		// and b → 1. A repeated name makes ToDictionary throw.
		return aNames.Select((n, i) => new { n, i }).ToDictionary(x => x.n, x => (T)Convert.ChangeType(x.i, typeof(T)));
	}

	static Armature Armature(int aBones, params AnimData[] aAnims)
	{
		// Take(aBones) trims the fixed two-bone tables to 0, 1 or 2 bones, and each animation is
		// named "anim" plus its position.
		return new Armature
		{
			boneLookup = Lookup<byte>(new[] { "root", "bone-name" }.Take(aBones).ToArray()),
			boneParents = new byte[] { 255, 0 }.Take(aBones).ToArray(),
			boneRegions = new ushort[] { 0, 1 }.Take(aBones).ToArray(),
			skins = new[] { "skin" }, skinLookup = Lookup<byte>("skin"),
			anims = aAnims, animLookup = Lookup<byte>(aAnims.Select((a, i) => "anim" + i).ToArray()),
		};
	}

	static MovieClipLibrary Library(params Armature[] aArmatures)
	{
		var lLibrary = new MovieClipLibrary();
		lLibrary.atlas.lookup = Lookup<ushort>("r0", "my-region", "my-new-region");
		lLibrary.skeletons.armatures = aArmatures;
		// Skeleton names are kept only for indices below the armature count, so a library with one
		// armature knows only "hero".
		lLibrary.skeletons.lookup = Lookup<byte>("hero", "my-child", "hello").Where(p => p.Value < aArmatures.Length).ToDictionary(p => p.Key, p => p.Value);
		return lLibrary;
	}

	[Fact]
	public void ScriptsSeeTheClipLifecycleAndTheAnimationAdvances()
	{
		Armature lHero = Armature(2, new AnimData { durationMilSec = 100, playTimes = 2, eventTimes = new[] { 40 }, eventNames = new[] { "step" } });
		lHero.featLookup = Lookup<byte>("feature-a", "x", "y", "feature-d", "z", "feature-f", "feature-g");
		// The hero's children are armatures 1 and 2, which is why "my-child" can be found below as
		// a child skeleton.
		lHero.children = new byte[] { 1, 2 };
		MovieClipLibrary lLibrary = Library(lHero, Armature(1, new AnimData { durationMilSec = 100 }), Armature(0));

		var lGo = new GameObject("Hero");
		var lClip = lGo.AddComponent<RuntimeMovieClip>();
		lClip.Init(lLibrary, 0, 0, 0, 0, false, true, false, float.NaN, -1, true, 0, true, true);
		foreach (Type t in new[] { typeof(AnimationEvents), typeof(ChildAnimations), typeof(Customization), typeof(FeatureGroups), typeof(CustomShaders),
			typeof(BasicOperations), typeof(AnimationEvents).Assembly.GetType("DorreZo.MovieClipDebugEvents"), typeof(MovieClipDebugInfo), typeof(MovieClipShowBonesDebug) })
			lGo.AddComponent(t);

		// After one step, only the creation and start messages have been logged.
		EngineLoop.Step();
		Assert.Equal(new[] { "OnCreated", "OnStarted" }, m_Logs);
		// Region 2 is "my-new-region" in the atlas lookup.
		Assert.Equal(2, MovieClipSystem.instance.GetSlots(lClip.skeletonId)[1].visuals[0].regionId);
		// (1 << 3) | (1 << 6) is 72: the bits at the positions of "feature-d" and "feature-g" in
		// featLookup.
		Assert.Equal((1 << 3) | (1 << 6), lClip.featureDataMask);
		Assert.Equal(1, lClip.shaderId);

		EngineLoop.Step(3);
		lGo.SendMessage("OnGUI");
		lGo.SendMessage("OnDrawGizmos");
		// Four steps in all give 60 ms, consistent with 20 ms a step after the first. The child
		// skeleton shows the same time.
		Assert.Equal(60, lClip.currentTimeMilSec);
		Assert.Equal(60, lClip.FindChildSkeleton("my-child", false).currentTimeMilSec);
		EngineLoop.Step(2);
		// Two more steps reach the 100 ms duration: one loop completes and playTimes drops from 2
		// to 1.
		Assert.Equal(new[] { "OnCreated", "OnStarted", "OnLoopCompleted" }, m_Logs);
		Assert.Equal(1, lClip.playTimes);
		EngineLoop.Step(6);
		// The last loop completes within six more steps, and the clip stays on its final time of
		// 100.
		Assert.Equal(new[] { "OnCreated", "OnStarted", "OnLoopCompleted", "OnCompleted" }, m_Logs);
		Assert.Equal(100, lClip.currentTimeMilSec);
	}

	[Fact]
	public void ArmyPicksSkinsAndAnimationsOfTheArmatureItSpawns()
	{
		MovieClipLibrary lLibrary = Library(Armature(1, new AnimData { durationMilSec = 40 }, new AnimData { durationMilSec = 40 }, new AnimData { durationMilSec = 40 }),
			Armature(1, new AnimData { durationMilSec = 40, playTimes = 1 }));
		var lAsset = ScriptableObject.CreateInstance<MovieClipAsset>();
		lAsset.library = lLibrary;
		var lArmy = new GameObject("Army").AddComponent<MovieClipArmy>();
		lArmy.asset = lAsset;
		lArmy.count = 20;
		lArmy.skeletonId = 1;

		// Ten steps give the army time to spawn all 20 clips.
		EngineLoop.Step(10);
		RuntimeMovieClip[] lClips = UnityEngine.Object.FindObjectsOfType<RuntimeMovieClip>();
		Assert.Equal(20, lClips.Length);
		Assert.DoesNotContain(m_Logs, l => l.StartsWith("Exception"));
		// Armature 1 has a single animation, so every spawned clip must be on animation 0.
		Assert.All(lClips, c => Assert.True(c.isCreated && c.animDataId == 0 && (MovieClipSystem.instance.GetFlags(c.skeletonId) & 2) != 0));
	}
}
