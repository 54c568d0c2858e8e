/*
 * Joins the parts in order through string.Concat, where null parts count as empty.
 */
namespace ObreVik
{
	public static class StringMaker
	{
		public static string Concat(params string[] aParts)
		{
			return string.Concat(aParts);
		}
	}
}
