// Stand-in for the I2 Localization library: the translation being applied, which localization callbacks may rewrite.
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public static string MainTranslation;
	}
}
