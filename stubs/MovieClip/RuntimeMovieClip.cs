// Outside-library stand-in: the MovieClip runtime's root skeleton component, set up in the
// inspector or at run time through Init.
namespace DorreZo
{
	public class RuntimeMovieClip : MovieClipSkeleton
	{
		/// <summary>
		/// A NaN time scale keeps the original one; a negative play count keeps the animation's.
		/// The skeleton is created on the next update.
		/// </summary>
		public void Init(MovieClipLibrary aLibrary, byte aSkeletonDataId, byte aSkinDataId, byte aAnimDataId, int aFeatureDataMask, bool aFlipY, bool aAutoPlay,
			bool aIsTimeScaleLocked, float aTimeScale, int aPlayTimes, bool aUpdateWhenOffscreen, ushort aShaderId, bool aCreateChildren, bool aDispatchEvents)
		{
			library = aLibrary;
			skeletonDataId = aSkeletonDataId;
			skinDataId = aSkinDataId;
			animDataId = aAnimDataId;
			featureDataMask = aFeatureDataMask;
			flipY = aFlipY;
			autoPlay = aAutoPlay;
			timeScale = aTimeScale;
			isTimeScaleLocked = aIsTimeScaleLocked;
			m_PlayTimes = aPlayTimes;
			updateWhenOffscreen = aUpdateWhenOffscreen;
			shaderId = aShaderId;
			createChildren = aCreateChildren;
			dispatchEvents = aDispatchEvents;
		}
	}
}
