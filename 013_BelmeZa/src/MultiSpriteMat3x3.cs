/*
 * A 3x3 matrix of nine floats with index access and multiplication, used for 2D affine transforms.
 */
namespace BelmeZa
{
	/// <summary>
	/// 3x3 matrix stored column by column: 0,1 and 3,4 are the axes, 6,7 the translation.
	/// </summary>
	public struct MultiSpriteMat3x3
	{
		/// <summary>
		/// All fields default to zero, so new MultiSpriteMat3x3() is the zero matrix, not Identity.
		/// </summary>
		private float m0, m1, m2, m3, m4, m5, m6, m7, m8;

		public static MultiSpriteMat3x3 Identity
		{
			get { return new MultiSpriteMat3x3 { m0 = 1f, m4 = 1f, m8 = 1f }; }
		}

		/// <summary>
		/// Column c and row r sit at index c * 3 + r. Any index outside 0 to 8 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public float this[int aIndex]
		{
			get
			{
				switch (aIndex)
				{
					case 0: return m0; case 1: return m1; case 2: return m2;
					case 3: return m3; case 4: return m4; case 5: return m5;
					case 6: return m6; case 7: return m7; case 8: return m8;
					default: throw new System.IndexOutOfRangeException();
				}
			}
			set
			{
				switch (aIndex)
				{
					case 0: m0 = value; break; case 1: m1 = value; break; case 2: m2 = value; break;
					case 3: m3 = value; break; case 4: m4 = value; break; case 5: m5 = value; break;
					case 6: m6 = value; break; case 7: m7 = value; break; case 8: m8 = value; break;
					default: throw new System.IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// aLeft * aRight: aRight is applied first.
		/// </summary>
		public static MultiSpriteMat3x3 Multiply(MultiSpriteMat3x3 aLeft, MultiSpriteMat3x3 aRight)
		{
			var result = new MultiSpriteMat3x3();
			for (int col = 0; col < 3; col++)
			{
				for (int row = 0; row < 3; row++)
				{
					// Row of aLeft times column of aRight. With aLeft a scale by 2 (m0 = m4 = 2,
					// m8 = 1) and aRight a translation (tx, ty), result[6] = 2 * tx and result[7]
					// = 2 * ty, so the translation is scaled too.
					result[col * 3 + row] = aLeft[row] * aRight[col * 3] + aLeft[3 + row] * aRight[col * 3 + 1] + aLeft[6 + row] * aRight[col * 3 + 2];
				}
			}
			return result;
		}
	}
}
