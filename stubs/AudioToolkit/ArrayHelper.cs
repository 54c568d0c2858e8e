// Audio toolkit stand-in: ArrayHelper, adding to or removing from an array held by reference.
using System;

public static class ArrayHelper
{
	public static void AddArrayElement<T>(ref T[] aArray, T aElement)
	{
		Array.Resize(ref aArray, aArray.Length + 1);
		aArray[aArray.Length - 1] = aElement;
	}

	public static void DeleteArrayElement<T>(ref T[] aArray, int aIndex)
	{
		T[] lArray = new T[aArray.Length - 1];
		Array.Copy(aArray, 0, lArray, 0, aIndex);
		Array.Copy(aArray, aIndex + 1, lArray, aIndex, aArray.Length - aIndex - 1);
		aArray = lArray;
	}
}
