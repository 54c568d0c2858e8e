// Engine stand-in: RectTransformUtility, screen/rect conversions (a null camera is a screen-space overlay: world = pixels).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			// Null camera: ray starts at the rect's z minus 100, where Unity always starts it at z
			// -100.
			Ray lRay = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			float lDistance;
			if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(lRay, out lDistance)) return false;
			worldPoint = lRay.GetPoint(lDistance);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 lWorld;
			return ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out lWorld) && rect.rect.Contains((Vector2)rect.InverseTransformPoint(lWorld));
		}
	}
}
