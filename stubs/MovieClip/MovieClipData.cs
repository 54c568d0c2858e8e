// Outside-library stand-in: the MovieClip runtime's data (library, skeleton data, armatures,
// animations) and the per-instance records it exposes (bones, slots, timelines, state).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorreZo
{
	public class MovieClipAsset : ScriptableObject
	{
		public MovieClipLibrary library;
	}

	public class MovieClipLibrary
	{
		public RegionAtlas atlas = new RegionAtlas();
		public SkeletonData skeletons = new SkeletonData();
	}

	public class RegionAtlas
	{
		public IDictionary<string, ushort> lookup = new Dictionary<string, ushort>();
	}

	public class SkeletonData
	{
		/// <summary>Armature name to its index in armatures.</summary>
		public IDictionary<string, byte> lookup = new Dictionary<string, byte>();
		public Armature[] armatures = new Armature[0];
	}

	public class Armature
	{
		public int frameRate = 24;
		public IDictionary<string, byte> boneLookup = new Dictionary<string, byte>();
		public IDictionary<string, byte> skinLookup = new Dictionary<string, byte>();
		public IDictionary<string, byte> animLookup = new Dictionary<string, byte>();
		public IDictionary<string, byte> featLookup = new Dictionary<string, byte>();
		/// <summary>Per bone: its parent bone, byte.MaxValue for a root.</summary>
		public byte[] boneParents = new byte[0];
		/// <summary>Per bone: the atlas region its slot shows.</summary>
		public ushort[] boneRegions = new ushort[0];
		/// <summary>Armatures nested in this one, created as child skeletons.</summary>
		public byte[] children = new byte[0];
		public string[] skins = new string[0];
		public AnimData[] anims = new AnimData[0];
	}

	public class AnimData
	{
		public int durationMilSec;
		/// <summary>0 loops for ever.</summary>
		public int playTimes;
		/// <summary>Frame events, sorted by time.</summary>
		public int[] eventTimes = new int[0];
		public string[] eventNames = new string[0];
	}

	[Flags]
	public enum BoneFlag
	{
		None = 0,
		RenderHidden = 1,
		MeshHidden = 2
	}

	public struct SkeletonAnim
	{
		public int totalTimeMilSec, currentTimeMilSec, previousTimeMilSec, currentPlayTimes, nextEvent;
		public float progress;
	}

	public struct Timeline
	{
		public int currentFrameIndex, totalTimeMilSec, currentTimeMilSec;
		public float scale, offset;
	}

	public struct Transform2D
	{
		public float x, y, skewX, skewY, scaleX, scaleY;
	}

	public struct Matrix3x2
	{
		public float a, b, c, d, tx, ty;

		public static readonly Matrix3x2 identity = new Matrix3x2 { a = 1f, d = 1f };

		public void ToTransform(ref Transform2D aTransform, bool aScaleXFlipped, bool aScaleYFlipped)
		{
			aTransform.x = tx;
			aTransform.y = ty;
			aTransform.skewX = Mathf.Atan2(-c, d);
			aTransform.skewY = Mathf.Atan2(b, a);
			aTransform.scaleX = Mathf.Sqrt(a * a + b * b) * (aScaleXFlipped ? -1f : 1f);
			aTransform.scaleY = Mathf.Sqrt(c * c + d * d) * (aScaleYFlipped ? -1f : 1f);
		}
	}

	public struct Bone
	{
		public Transform2D globalTransformBone;
		public byte parentId;
	}

	public struct Visual
	{
		/// <summary>ushort.MaxValue when the visual is a nested movie clip.</summary>
		public ushort regionId;
		public ushort skeletonId;
		public RegionAtlas atlas;
	}

	public struct SlotColor
	{
		public Vector4 offset, multiplier;
	}

	public struct Slot
	{
		/// <summary>Index in visuals, -1 when nothing is shown.</summary>
		public int currentDisplay;
		public Visual[] visuals;
		public SlotColor color;
		public Matrix3x2 globalTransformMatrix;
		public Vector2 pivot;
		public int blendMode, numVertices, width, height;
	}
}
