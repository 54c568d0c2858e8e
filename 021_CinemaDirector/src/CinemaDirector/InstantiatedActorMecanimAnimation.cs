/*
 * Actor action that plays one clip, chosen by matching StateName against the clip names in the
 * actor's Animator controller, and that takes its Duration from that clip. In normal mode, play
 * mode starts the Animator once at speed 1 and lets it run, while the editor samples the clip
 * directly at each time. With m_FixInterpolation, the Animator stays at speed 0 and is jumped to
 * the whole frame for each time. m_AnimationPlaying records whether playback has begun, so
 * repeated updates do not restart it and End fires once past the end. Little happens until
 * Initialize has set m_Animator and m_AnimationClip.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Instantiated Actor", "Instantiated Actor Mecanim Animation", CutsceneItemGenre.InstantiatedActorItem)]
	public class InstantiatedActorMecanimAnimation : CinemaActorAction
	{
        /// <summary>
        /// Negative infinity is the default value Animator.Play takes for this argument.
        /// </summary>
        private float Normalizedtime = float.NegativeInfinity;

        public int Layer = -1;
		public string StateName;

		[CinemaReadOnly]
		public Animator m_Animator;

		[CinemaReadOnly]
		public AnimationClip m_AnimationClip;

        [Header("Disclaimer: A track using Fix Interpolation will not be able to idle during Wait For inputs.")]
        public bool m_FixInterpolation;

        private bool m_AnimationPlaying = false;
        /// <summary>
        /// Seconds per frame, set in Initialize; a 30 fps clip gives about 0.0333.
        /// </summary>
        private float m_FrameRateFactor = Mathf.NegativeInfinity;

        public override void Initialize(GameObject Actor)
		{
            m_AnimationPlaying = false;

			m_Animator = Actor.GetComponent<Animator> ();

			if (m_Animator != null)
			{
				RuntimeAnimatorController ac = m_Animator.runtimeAnimatorController;
				// Each clip whose name equals StateName is taken, so the last match wins. With no
				// match, m_AnimationClip and Duration keep their earlier values.
				foreach (AnimationClip clip in ac.animationClips)
				{
                    if (clip.name == StateName)
					{
						m_AnimationClip = clip;
                        Duration = clip.length;                        
                        m_FrameRateFactor = 1.0f / m_AnimationClip.frameRate;
                        SetAnimatorSpeed(1.0f);
                    }
				}
			}
        }

        public override void Trigger (GameObject Actor)
		{
            if (Actor == null) return;
			if (m_Animator == null) return;

            ActivateGameObject(Actor);

            SetAnimatorSpeed(1.0f);

            // Fixed mode poses the Animator at the first frame instead of playing.
            if (m_FixInterpolation)
                FixedInterpolationAnimationUpdate(Actor, 0.0f);
            else if (m_AnimationClip != null)
			    m_Animator.Play (m_AnimationClip.name, Layer, Normalizedtime);

            m_AnimationPlaying = true;
        }
		
		public override void ReverseTrigger (GameObject Actor)
		{
            // Reversing is ignored in play mode. In the editor, rewinding before the start hides
            // the actor.
            if (Application.isPlaying) return;

            if (Actor == null) return;

            DeactivateGameObject(Actor);

            m_AnimationPlaying = false;

        }
		
		public override void SetTime (GameObject Actor, float time, float deltaTime)
		{
            if (Actor == null) return;

			if (time < 0)
				return;
			if (time > duration)
			{
                // Only the first call past the end runs End, because End clears the flag.
                if (m_AnimationPlaying) End(Actor); // Prevents End being called Every Update Loop
				return;
            }

            ActivateGameObject(Actor);

            UpdateAnimation(Actor, time);
        }
		
		public override void UpdateTime (GameObject Actor, float time, float deltaTime)
        {
            if (Actor == null) return;

            ActivateGameObject(Actor);

            UpdateAnimation(Actor, time);
        }

        void UpdateAnimation(GameObject Actor, float time)
        {
            if(m_FixInterpolation)
                FixedInterpolationAnimationUpdate(Actor, time);
            else
                UpdateAnimationWithFailSafe(Actor, time);
        }


        void UpdateAnimationWithFailSafe(GameObject Actor, float time)
        {
            if (m_AnimationClip == null) return;

            if (Application.isPlaying)
            {
                // Play mode starts the Animator once, at the offset matching the time, and updates
                // it immediately. For example, time 1.5 of a 3 s clip starts at 0.5. Later calls
                // do nothing until End, ReverseTrigger or Unload clears the flag.
                if (!m_AnimationPlaying)
                {
                    SetAnimatorSpeed(1.0f);
                    m_Animator.Play(m_AnimationClip.name, Layer, time / m_AnimationClip.length);
                    m_Animator.Update(Time.deltaTime);
                    m_AnimationPlaying = true;
                }
            }
            else
            {
				// The editor samples the exact time onto the actor, since the Animator is not
				// running.
				m_AnimationClip.SampleAnimation (Actor, time);
            }
        }

        // Ensures that the Animation keeps synced with the time, regardless of time lost or meshes forgetting the animation data
        void FixedInterpolationAnimationUpdate(GameObject Actor, float time)
        {
            // A zero-length clip would make the division below by zero.
            if (m_AnimationClip == null || m_AnimationClip.length == 0.0f)
                return;

            // Time is floored to a whole frame. At 30 fps, time 1.05 gives frame 31, which is
            // about 1.0333 s, or a normalized time near 0.5167 for a 2 s clip. Update(0) applies
            // that pose without advancing it.
            int frame = (int)(time * m_AnimationClip.frameRate);        // Get the Current Frame
            float normalizedTime = (frame) * m_FrameRateFactor;            // Convert from Frame Number back to time
            normalizedTime /= m_AnimationClip.length;

            SetAnimatorSpeed(0.0f);
            m_Animator.Play(m_AnimationClip.name, Layer, normalizedTime);
            m_Animator.Update(0.0f);
        }

        public override void End (GameObject Actor)
		{
            DeactivateGameObject(Actor);
            m_AnimationPlaying = false;
        }
		
		public override void ReverseEnd (GameObject Actor)
		{
            if (Application.isPlaying) return;

            ActivateGameObject(Actor);
            m_AnimationPlaying = true;
        }
		
		public override void Pause (GameObject Actor)
		{
			if (m_Animator == null)
				return;
            SetAnimatorSpeed(0.0f);
        }
		
		public override void Resume (GameObject Actor)
		{
			if (m_Animator == null)
				return;
            SetAnimatorSpeed(1.0f);
        }
		
		public override void WaitForInput()
		{
			// Pause and Resume ignore their actor argument, so null is enough.
			if (!m_PauseForInput)
				return;
			Pause (null);
		}
		
		public override void InputReceived()
		{
			if (!m_PauseForInput)
				return;
			Resume (null);
		}
		
		public override void Stop (GameObject Actor)
		{
			// With m_DontStop set, the actor and Animator are left as they are.
			if (m_DontStop)
				return;

			if (m_Animator == null)
				return;
            
			m_Animator.Stop ();
            
            DeactivateGameObject (Actor);
            
            SetAnimatorSpeed(1.0f);
        }

        void SetAnimatorSpeed(float aSpeed)
        {
            // In fixed mode every request yields speed 0, so no caller can set the Animator
            // running on its own.
            if(m_FixInterpolation == true)
            {
                m_Animator.speed = 0.0f;
                return;
            }
            m_Animator.speed = aSpeed;
        }

        public override void Unload()
		{
			if (m_Animator != null)
				m_Animator.Stop ();

			m_Animator = null;
			m_AnimationClip = null;
            m_AnimationPlaying = false;
        }
	}
}
