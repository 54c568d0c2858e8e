// Engine stand-in: RectTransform, a Transform placed in its parent's rect by anchors, pivot and size. The position
// lives in localPosition; anchoredPosition is read from it, and changing a rect keeps the anchoredPosition of this
// object and of the RectTransforms below it, as the engine's layout does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		private Rect ParentRect => parent is RectTransform ? ((RectTransform)parent).rect : default(Rect);

		/// The point of the parent's rect the anchoredPosition is measured from.
		private Vector2 AnchorReference
		{
			get
			{
				Rect lParent = ParentRect;
				return lParent.min + Vector2.Scale(m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot), lParent.size);
			}
		}

		/// The rect in local space, around the pivot.
		public Rect rect
		{
			get
			{
				Vector2 lSize = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-Vector2.Scale(m_Pivot, lSize), lSize);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { if (m_AnchorMin != value) Keep(() => m_AnchorMin = value); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { if (m_AnchorMax != value) Keep(() => m_AnchorMax = value); } }
		public Vector2 pivot { get { return m_Pivot; } set { if (m_Pivot != value) Keep(() => m_Pivot = value); } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (m_SizeDelta != value) Keep(() => m_SizeDelta = value); } }

		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorReference; }
			set { Vector2 lPosition = AnchorReference + value; localPosition = new Vector3(lPosition.x, lPosition.y, localPosition.z); }
		}

		/// Lower-left corner relative to the lower-left anchor.
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 lOffset = value - offsetMin;
				Vector2 lPosition = anchoredPosition;
				sizeDelta -= lOffset;
				anchoredPosition = lPosition + Vector2.Scale(lOffset, Vector2.one - m_Pivot);
			}
		}

		/// Upper-right corner relative to the upper-right anchor.
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 lOffset = value - offsetMax;
				Vector2 lPosition = anchoredPosition;
				sizeDelta += lOffset;
				anchoredPosition = lPosition + Vector2.Scale(lOffset, m_Pivot);
			}
		}

		/// Applies a change of the rect, then puts this object and the RectTransforms below back at their anchoredPosition.
		private void Keep(Action aChange)
		{
			var lKept = new List<KeyValuePair<RectTransform, Vector2>>();
			Collect(this, lKept);
			aChange();
			foreach (var lEntry in lKept) lEntry.Key.anchoredPosition = lEntry.Value;
		}

		private static void Collect(RectTransform aRect, List<KeyValuePair<RectTransform, Vector2>> aKept)
		{
			aKept.Add(new KeyValuePair<RectTransform, Vector2>(aRect, aRect.anchoredPosition));
			for (int i = 0; i < aRect.childCount; i++)
				if (aRect.GetChild(i) is RectTransform) Collect((RectTransform)aRect.GetChild(i), aKept);
		}

		/// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect lRect = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(lRect.xMin, lRect.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(lRect.xMin, lRect.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(lRect.xMax, lRect.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(lRect.xMax, lRect.yMin, 0f));
		}
	}
}
