// Engine stand-in: GridLayoutGroup, a grid layout: after each frame's updates its active children sit in cells of
// m_CellSize, m_Spacing apart, m_ConstraintCount to a row, from the upper left corner of its rect.
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing;
		[SerializeField] protected int m_ConstraintCount = 1;

		protected virtual void LateUpdate()
		{
			Rect lRect = ((RectTransform)transform).rect;
			int lIndex = 0;
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform lChild = transform.GetChild(i) as RectTransform;
				if (lChild == null || !lChild.gameObject.activeSelf) continue;
				Vector2 lCell = new Vector2(lIndex % m_ConstraintCount, lIndex / m_ConstraintCount);
				lChild.localPosition = new Vector3(lRect.xMin + (lCell.x + 0.5f) * m_CellSize.x + lCell.x * m_Spacing.x, lRect.yMax - (lCell.y + 0.5f) * m_CellSize.y - lCell.y * m_Spacing.y, 0f);
				lIndex++;
			}
		}
	}
}
