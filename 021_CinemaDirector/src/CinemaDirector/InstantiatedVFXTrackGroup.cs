using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// An TrackGroup where the only allowable Track is a InstantiatedVFXTrack.
	/// </summary>

	[TrackGroup("Instantiated VFX Track Group", TimelineTrackGenre.InstantiatedVFXTrack)]
	public class InstantiatedVFXTrackGroup : TrackGroup
	{
		public VFXInstantiator m_CutsceneVFX;

		/// <summary>
		/// Serialized so the assigned transform survives saving, while the property gives access
		/// from code.
		/// </summary>
		[SerializeField]
		private Transform actor;

		public Transform Actor
		{
			get { return actor; }
			set
			{
				actor = value;
			}
		}
	}
}
