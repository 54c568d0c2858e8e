// Engine stand-in: SendMouseEvents, run by the frame loop before Update: a ray from Camera.main through the mouse hits the
// nearest collider, whose object gets OnMouseEnter/Over/Exit, and with the left button OnMouseDown, OnMouseDrag (to the
// object pressed, each frame held), OnMouseUpAsButton (released over it) and OnMouseUp, as the engine sends them.
namespace UnityEngine
{
	internal static class SendMouseEvents
	{
		static GameObject s_LastHit, s_MouseDownHit;

		internal static void DoSendMouseEvents()
		{
			GameObject lHit = null;
			Camera lCamera = Camera.main;
			RaycastHit lRaycastHit;
			if (lCamera != null)
			{
				Ray lRay = lCamera.ScreenPointToRay(Input.mousePosition);
				float lDistance = Mathf.Approximately(0f, lRay.direction.z) ? Mathf.Infinity : Mathf.Abs((lCamera.farClipPlane - lCamera.nearClipPlane) / lRay.direction.z);
				if (Physics.Raycast(lRay, out lRaycastHit, lDistance, lCamera.cullingMask)) lHit = lRaycastHit.collider.gameObject;
			}
			if (Input.GetMouseButtonDown(0))
			{
				if (lHit != null) { s_MouseDownHit = lHit; Send(s_MouseDownHit, "OnMouseDown"); }
			}
			else if (!Input.GetMouseButton(0))
			{
				if (s_MouseDownHit != null)
				{
					if (lHit == s_MouseDownHit) Send(s_MouseDownHit, "OnMouseUpAsButton");
					Send(s_MouseDownHit, "OnMouseUp");
					s_MouseDownHit = null;
				}
			}
			else if (s_MouseDownHit != null) Send(s_MouseDownHit, "OnMouseDrag");
			if (lHit == s_LastHit)
			{
				if (lHit != null) Send(lHit, "OnMouseOver");
			}
			else
			{
				if (s_LastHit != null) Send(s_LastHit, "OnMouseExit");
				if (lHit != null) { Send(lHit, "OnMouseEnter"); Send(lHit, "OnMouseOver"); }
			}
			s_LastHit = lHit;
		}

		static void Send(GameObject target, string message) { target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver); }
	}
}
