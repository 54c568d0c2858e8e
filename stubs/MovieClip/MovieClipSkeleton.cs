// Outside-library stand-in: the MovieClip runtime's skeleton components. A skeleton is created
// from its library on its first update (Created, then Started when it plays), then advances its
// animation time each frame: frame events, LoopCompleted at each loop end, Completed after the
// last play.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DorreZo
{
	public class MovieClipSkeleton : MonoBehaviour
	{
		public delegate void EventHandler(MovieClipSkeleton mc);
		public delegate void FrameEventHandler(MovieClipSkeleton mc, string eventName);

		public event EventHandler Created, Started, Completed, LoopCompleted;
		public event FrameEventHandler FrameEvent;

		public MovieClipLibrary library;
		public byte libraryId, skeletonDataId, skinDataId, animDataId;
		public int featureDataMask;
		public bool flipY, updateWhenOffscreen, isTimeScaleLocked, autoPlay = true, createChildren = true, dispatchEvents = true;
		public ushort shaderId;
		public float originalTimeScale = 1f;

		internal SkeletonAnim state;
		internal Bone[] bones;
		internal Slot[] slots;
		internal Timeline[] timelines;
		internal BoneFlag[] boneFlags;
		internal bool playing;
		/// <summary>-1 takes the animation's own play count.</summary>
		protected int m_PlayTimes = -1;
		private float m_TimeScale = float.NaN;

		public ushort skeletonId { get; private set; }
		public bool isCreated { get; private set; }
		public string skeletonName { get { return library.skeletons.lookup.First(x => x.Value == skeletonDataId).Key; } }
		public float timeScale
		{
			get { return float.IsNaN(m_TimeScale) ? originalTimeScale : m_TimeScale; }
			set { if (!isTimeScaleLocked) m_TimeScale = value; }
		}
		public int currentTimeMilSec { get { return state.currentTimeMilSec; } }
		public int totalTimeMilSec { get { return state.totalTimeMilSec; } }
		public int playTimes { get { return state.currentPlayTimes; } }
		public int totalPlayTimes { get { return m_PlayTimes < 0 ? Anim.playTimes : m_PlayTimes; } }
		private Armature Data { get { return library.skeletons.armatures[skeletonDataId]; } }
		private AnimData Anim { get { return Data.anims[animDataId]; } }

		public void ResetTimeScale()
		{
			m_TimeScale = originalTimeScale;
		}

		protected virtual void Update()
		{
			if (!isCreated)
			{
				if (library != null)
				{
					Create();
				}
				return;
			}
			if (!playing)
			{
				return;
			}

			AnimData anim = Anim;
			state.previousTimeMilSec = state.currentTimeMilSec;
			state.currentTimeMilSec += (int)Math.Round(Time.deltaTime * 1000f * timeScale);
			while (state.nextEvent < anim.eventTimes.Length && anim.eventTimes[state.nextEvent] <= state.currentTimeMilSec)
			{
				string name = anim.eventNames[state.nextEvent++];
				if (dispatchEvents && FrameEvent != null) FrameEvent(this, name);
			}
			if (state.currentTimeMilSec >= anim.durationMilSec)
			{
				state.currentPlayTimes++;
				state.nextEvent = 0;
				if (totalPlayTimes > 0 && state.currentPlayTimes >= totalPlayTimes)
				{
					state.currentTimeMilSec = anim.durationMilSec;
					playing = false;
					UpdateTimelines();
					Raise(Completed);
					return;
				}
				state.currentTimeMilSec -= anim.durationMilSec;
				UpdateTimelines();
				Raise(LoopCompleted);
				return;
			}
			UpdateTimelines();
		}

		/// <summary>
		/// Builds the per-instance bones, slots and timelines, then the child skeletons.
		/// </summary>
		internal void Create()
		{
			Armature data = Data;
			skeletonId = MovieClipSystem.instance.Add(this);
			int count = data.boneParents.Length;
			bones = new Bone[count];
			slots = new Slot[count];
			timelines = new Timeline[count];
			boneFlags = new BoneFlag[count];
			for (int i = 0; i < count; i++)
			{
				bones[i].parentId = data.boneParents[i];
				bones[i].globalTransformBone.scaleX = bones[i].globalTransformBone.scaleY = 1f;
				slots[i].visuals = new[] { new Visual { regionId = data.boneRegions[i], atlas = library.atlas } };
				slots[i].color.multiplier = Vector4.one;
				slots[i].globalTransformMatrix = Matrix3x2.identity;
				timelines[i].scale = 1f;
			}
			for (int i = 0; createChildren && i < data.children.Length; i++)
			{
				var child = new GameObject().AddComponent<MovieClipSkeleton>();
				child.transform.SetParent(transform, false);
				child.library = library;
				child.skeletonDataId = data.children[i];
				child.gameObject.name = child.skeletonName;
				child.autoPlay = child.Data.anims.Length > 0;
				child.Create();
			}
			isCreated = true;
			Raise(Created);
			if (autoPlay)
			{
				GotoAndPlay(animDataId);
			}
			else if (data.anims.Length > 0)
			{
				Goto(0);
			}
		}

		public void GotoAndPlay(string aAnimName)
		{
			GotoAndPlay(Data.animLookup[aAnimName]);
		}

		public void GotoAndPlay(byte aAnimId)
		{
			animDataId = aAnimId;
			Goto(0);
			playing = true;
			Raise(Started);
		}

		/// <summary>
		/// Stops on the given frame of the named animation.
		/// </summary>
		public void GotoAndStop(string aAnimName, byte aFrame)
		{
			animDataId = Data.animLookup[aAnimName];
			Goto(aFrame * 1000 / Data.frameRate);
			playing = false;
		}

		public void Play()
		{
			playing = true;
			Raise(Started);
		}

		public void Stop()
		{
			playing = false;
		}

		public void NextAnim()
		{
			GotoAndPlay((byte)((animDataId + 1) % Data.anims.Length));
		}

		public void PrevAnim()
		{
			GotoAndPlay((byte)((animDataId + Data.anims.Length - 1) % Data.anims.Length));
		}

		public byte GetBoneId(string aBoneName)
		{
			return Data.boneLookup[aBoneName];
		}

		/// <summary>
		/// Shows aNewRegion instead of aOldRegion in the bone's slot.
		/// </summary>
		public void Customize(byte aBoneId, ushort aOldRegion, ushort aNewRegion, RegionAtlas aAtlas)
		{
			Visual[] visuals = slots[aBoneId].visuals;
			for (int i = 0; i < visuals.Length; i++)
			{
				if (visuals[i].atlas == aAtlas && visuals[i].regionId == aOldRegion)
				{
					visuals[i].regionId = aNewRegion;
				}
			}
		}

		public void SetFeatures(params string[] aFeatures)
		{
			int mask = 0;
			foreach (string feature in aFeatures)
			{
				mask |= 1 << Data.featLookup[feature];
			}
			SetFeaturesMask(mask);
		}

		public void SetFeaturesMask(int aMask)
		{
			featureDataMask = aMask;
		}

		public bool TryFindChildSkeleton(string aName, out MovieClipSkeleton aChild)
		{
			aChild = FindChildSkeletons(aName, false).FirstOrDefault();
			return aChild != null;
		}

		/// <summary>
		/// Throws KeyNotFoundException when no child has that name.
		/// </summary>
		public MovieClipSkeleton FindChildSkeleton(string aName, bool aRecursive)
		{
			List<MovieClipSkeleton> found = FindChildSkeletons(aName, aRecursive);
			if (found.Count == 0)
			{
				throw new KeyNotFoundException(aName);
			}
			return found[0];
		}

		public List<MovieClipSkeleton> FindChildSkeletons(string aName, bool aRecursive)
		{
			var found = new List<MovieClipSkeleton>();
			foreach (Transform child in transform)
			{
				var skeleton = child.GetComponent<MovieClipSkeleton>();
				if (skeleton == null) continue;
				if (skeleton.skeletonName == aName) found.Add(skeleton);
				if (aRecursive) found.AddRange(skeleton.FindChildSkeletons(aName, true));
			}
			return found;
		}

		private void Goto(int aTimeMilSec)
		{
			AnimData anim = Anim;
			state = new SkeletonAnim { totalTimeMilSec = anim.durationMilSec, currentTimeMilSec = aTimeMilSec, previousTimeMilSec = aTimeMilSec };
			while (state.nextEvent < anim.eventTimes.Length && anim.eventTimes[state.nextEvent] <= aTimeMilSec && aTimeMilSec > 0)
			{
				state.nextEvent++;
			}
			UpdateTimelines();
		}

		private void UpdateTimelines()
		{
			state.progress = state.totalTimeMilSec == 0 ? 0f : (float)state.currentTimeMilSec / state.totalTimeMilSec;
			for (int i = 0; i < timelines.Length; i++)
			{
				timelines[i].totalTimeMilSec = state.totalTimeMilSec;
				timelines[i].currentTimeMilSec = state.currentTimeMilSec;
				timelines[i].currentFrameIndex = state.currentTimeMilSec * Data.frameRate / 1000;
			}
		}

		private void Raise(EventHandler aHandler)
		{
			if (dispatchEvents && aHandler != null)
			{
				aHandler(this);
			}
		}
	}
}
