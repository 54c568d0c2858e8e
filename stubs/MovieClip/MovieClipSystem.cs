// Outside-library stand-in: the MovieClip runtime's registry of live skeletons (by skeletonId)
// and of shaders.
using System.Collections.Generic;

namespace DorreZo
{
	public class MovieClipSystem
	{
		public static readonly MovieClipSystem instance = new MovieClipSystem();

		private readonly List<MovieClipSkeleton> m_Clips = new List<MovieClipSkeleton>();
		private readonly List<string> m_Shaders = new List<string> { "Default" };

		internal ushort Add(MovieClipSkeleton aClip)
		{
			m_Clips.Add(aClip);
			return (ushort)(m_Clips.Count - 1);
		}

		/// <summary>
		/// Returns the shader's id, registering it on first use.
		/// </summary>
		public ushort InitShaders(string aShaderName, bool aInstanced)
		{
			if (!m_Shaders.Contains(aShaderName))
			{
				m_Shaders.Add(aShaderName);
			}
			return (ushort)m_Shaders.IndexOf(aShaderName);
		}

		public MovieClipSkeleton GetMovieClip(ushort aSkeletonId) { return m_Clips[aSkeletonId]; }
		public SkeletonAnim GetState(ushort aSkeletonId) { return m_Clips[aSkeletonId].state; }
		public Bone[] GetBones(ushort aSkeletonId) { return m_Clips[aSkeletonId].bones; }
		public Slot[] GetSlots(ushort aSkeletonId) { return m_Clips[aSkeletonId].slots; }
		public Timeline[] GetTimelines(ushort aSkeletonId) { return m_Clips[aSkeletonId].timelines; }
		public BoneFlag[] GetBoneFlags(ushort aSkeletonId) { return m_Clips[aSkeletonId].boneFlags; }

		/// <summary>
		/// 1 created, 2 playing, 4 flipped on y.
		/// </summary>
		public int GetFlags(ushort aSkeletonId)
		{
			MovieClipSkeleton clip = m_Clips[aSkeletonId];
			return (clip.isCreated ? 1 : 0) | (clip.playing ? 2 : 0) | (clip.flipY ? 4 : 0);
		}
	}
}
