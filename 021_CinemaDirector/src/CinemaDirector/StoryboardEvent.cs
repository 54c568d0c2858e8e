/*
 * Global event that saves a screenshot under Assets, named from this object's name and a static
 * counter that all instances share and advance.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Utility", "Storyboard", CutsceneItemGenre.GlobalItem)]
	public class StoryboardEvent : CinemaGlobalEvent
	{
        public string FolderName = "Storyboard";

        public static int Count = 0;

		public override void Trigger()
		{
            Application.CaptureScreenshot(string.Format("Assets\\{0}{1}.png", gameObject.name, Count++));
        }
	}
}
