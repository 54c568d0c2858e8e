/*
 * Holds the packing record of one sprite in an atlas: its rectangle in texture pixels, pivot,
 * nine-slice borders, padding, page and rotation flag. Derived properties report whether borders
 * or padding are set and the padded size, and helpers copy or scale these values from another
 * record. Equality compares the fields one by one.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
	[Serializable]
	public class SpriteData : IEquatable<SpriteData>
	{
		public string m_Name = string.Empty;
		public string m_GUIDSprite = string.Empty;
		public int m_UVPosX;
		public int m_UVPosY;
		public int m_UVWidth;
		public int m_UVHeight;
		public int m_PivotX;
		public int m_PivotY;
		public int m_BorderBottom;
		public int m_BorderLeft;
		public int m_BorderRight;
		public int m_BorderTop;
		public int m_PaddingBottom;
		public int m_PaddingLeft;
		public int m_PaddingRight;
		public int m_PaddingTop;
		public int m_AtlasPageNumber;
		public bool m_IsRotated;

		public bool HasBorder
		{
			get
			{
				// Bitwise OR is zero only when all four borders are zero, e.g. borders 0, 0, 4, 0
				// give 4 and so true.
				return (m_BorderLeft | m_BorderRight | m_BorderTop | m_BorderBottom) != 0;
			}
		}

		public bool HasPadding
		{
			get
			{
				return (m_PaddingLeft | m_PaddingRight | m_PaddingTop | m_PaddingBottom) != 0;
			}
		}

		public int TotalWidth
		{
			get
			{
				// Adds padding on both sides, e.g. 2 + 30 + 2 gives 34.
				return (m_PaddingLeft + m_UVWidth + m_PaddingRight);
			}
		}

		public int TotalHeight
		{
			get
			{
				return (m_PaddingTop + m_UVHeight + m_PaddingBottom);
			}
		}

		public Rect UVRect
		{
			get
			{
				return new Rect(m_UVPosX, m_UVPosY, m_UVWidth, m_UVHeight);
			}
			set
			{
				// Truncates toward zero, e.g. an x of 10.7 is stored as 10.
				SetRect((int) value.x, (int) value.y, (int) value.width, (int) value.height);
			}
		}

		public Vector4 Border
		{
			get
			{
				// Ordered left, bottom, right, top, as Unity expects for sprite borders.
				return new Vector4(m_BorderLeft, m_BorderBottom, m_BorderRight, m_BorderTop);
			}
		}

		public void SetRect(int aPosX, int aPosY, int aWidth, int aHeight)
		{
			m_UVPosX = aPosX;
			m_UVPosY = aPosY;
			m_UVWidth = aWidth;
			m_UVHeight = aHeight;
		}

		public void SetPadding(int aLeft, int aBottom, int aRight, int aTop)
		{
			m_PaddingLeft = aLeft;
			m_PaddingBottom = aBottom;
			m_PaddingRight = aRight;
			m_PaddingTop = aTop;
		}

		public void SetBorder(int aLeft, int aBottom, int aRight, int aTop)
		{
			m_BorderLeft = aLeft;
			m_BorderBottom = aBottom;
			m_BorderRight = aRight;
			m_BorderTop = aTop;
		}

		public void CopyFrom(SpriteData aSpriteData)
		{
			m_Name = aSpriteData.m_Name;
			m_GUIDSprite = aSpriteData.m_GUIDSprite;
			m_PivotX = aSpriteData.m_PivotX;
			m_PivotY = aSpriteData.m_PivotY;

			m_UVPosX = aSpriteData.m_UVPosX;
			m_UVPosY = aSpriteData.m_UVPosY;
			m_UVWidth = aSpriteData.m_UVWidth;
			m_UVHeight = aSpriteData.m_UVHeight;

			m_BorderLeft = aSpriteData.m_BorderLeft;
			m_BorderRight = aSpriteData.m_BorderRight;
			m_BorderTop = aSpriteData.m_BorderTop;
			m_BorderBottom = aSpriteData.m_BorderBottom;

			m_PaddingLeft = aSpriteData.m_PaddingLeft;
			m_PaddingRight = aSpriteData.m_PaddingRight;
			m_PaddingTop = aSpriteData.m_PaddingTop;
			m_PaddingBottom = aSpriteData.m_PaddingBottom;

			m_IsRotated = aSpriteData.m_IsRotated;
		}

		public void CopyBorderFrom(SpriteData aSpriteData)
		{
			m_BorderLeft = aSpriteData.m_BorderLeft;
			m_BorderRight = aSpriteData.m_BorderRight;
			m_BorderTop = aSpriteData.m_BorderTop;
			m_BorderBottom = aSpriteData.m_BorderBottom;
		}

		public void CopyBorderFrom(SpriteData aSpriteData, float aRatio)
		{
			// Mathf.RoundToInt rounds halves to the even integer, e.g. with a ratio of 0.5 a
			// border of 7 becomes 4 and a border of 5 becomes 2.
			m_BorderLeft = Mathf.RoundToInt(aSpriteData.m_BorderLeft * aRatio);
			m_BorderRight = Mathf.RoundToInt(aSpriteData.m_BorderRight * aRatio);
			m_BorderTop = Mathf.RoundToInt(aSpriteData.m_BorderTop * aRatio);
			m_BorderBottom = Mathf.RoundToInt(aSpriteData.m_BorderBottom * aRatio);
		}

		public bool Equals(SpriteData aSpriteData)
		{
			// A null argument is never equal.
			if (aSpriteData == null)
			{
				return false;
			}

			return m_Name == aSpriteData.m_Name &&
					m_GUIDSprite == aSpriteData.m_GUIDSprite &&
					m_UVPosX == aSpriteData.m_UVPosX &&
					m_UVPosY == aSpriteData.m_UVPosY &&
					m_UVWidth == aSpriteData.m_UVWidth &&
					m_UVHeight == aSpriteData.m_UVHeight &&
					m_PivotX == aSpriteData.m_PivotX &&
					m_PivotY == aSpriteData.m_PivotY &&
					m_BorderBottom == aSpriteData.m_BorderBottom &&
					m_BorderLeft == aSpriteData.m_BorderLeft &&
					m_BorderRight == aSpriteData.m_BorderRight &&
					m_BorderTop == aSpriteData.m_BorderTop &&
					m_PaddingBottom == aSpriteData.m_PaddingBottom &&
					m_PaddingLeft == aSpriteData.m_PaddingLeft &&
					m_PaddingRight == aSpriteData.m_PaddingRight &&
					m_PaddingTop == aSpriteData.m_PaddingTop &&
					m_IsRotated == aSpriteData.m_IsRotated;
		}
	}
}
