/*
 * Global cutscene action that fades a full-screen GUITexture from transparent to black over its
 * Duration. Awake adds a hidden one-pixel texture if none exists. Trigger shows it at the start
 * color, UpdateTime and SetTime blend the color by elapsed fraction, and ReverseEnd shows it fully
 * black. End, Stop and ReverseTrigger hide it. Each method looks the GUITexture up again and does
 * nothing when it is absent.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Transitions", "Fade to Black", CutsceneItemGenre.GlobalItem)]
	public class FadeToBlack : CinemaGlobalAction
	{
		private Color From = Color.clear;
		private Color To = Color.black;
		
		public FadeToBlack()
		{
		}

        private void Awake()
        {
            GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
            if (guiTexture == null)
            {
                guiTexture = gameObject.AddComponent<GUITexture>();
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.localScale = new Vector3(100f, 100f, 100f);

                guiTexture.texture = new Texture2D(1, 1);

                // Ensure the GUITexture is disabled to begin so the blank texture (assigned above so a preview of the fade can be seen) 
                // does not draw on the first frame of the shot
                guiTexture.enabled = false;

                // Uses the screen size at Awake time. Trigger and ReverseEnd set the inset again
                // with the current Screen size.
                guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                guiTexture.color = Color.clear;
            }
        }

		public override void Trigger()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			
			if (guiTexture != null)
            {
                guiTexture.enabled = true;
                guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                guiTexture.color = From;
            }
		}
		
		public override void ReverseTrigger()
		{
			// Playing backward past the start hides the overlay, just as End does.
			End();
		}
		
		public override void UpdateTime(float time, float deltaTime)
		{
			// Fraction of the fade elapsed. For example, time 1 of Duration 2 gives 0.5,
			// half-transparent black. Color.Lerp clamps the fraction to 0..1.
			float transition = time / Duration;
			FadeToColor(From, To, transition);
		}
		
		public override void SetTime (float time, float deltaTime)
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
			{
				// Only actually do anything if the time is between 0 and the duration
				if (time >= 0 && time <= Duration)
				{
					// Re-enabled here because the outer branch may have hidden it on an earlier
					// seek.
					guiTexture.enabled = true;
					
					UpdateTime(time, deltaTime);
				}
				else if (guiTexture.enabled)
				{
					guiTexture.enabled = false;
				}
			}
		}
		
		public override void End()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
				guiTexture.enabled = false;
		}
		
		public override void ReverseEnd()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
            {
                // Entering from the far end in reverse shows full black at once, before any time
                // update runs.
                guiTexture.enabled = true;
                guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
                guiTexture.color = To;
            }
		}
		
		public override void Stop ()
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
				guiTexture.enabled = false;
		}

		private void FadeToColor(Color from, Color to, float transition)
		{
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null)
            {
                guiTexture.color = Color.Lerp(from, to, transition);
            }
		}
	}
}
