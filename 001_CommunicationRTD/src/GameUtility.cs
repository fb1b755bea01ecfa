using UnityEngine;

/// <summary>
/// Small helpers shared by the battle code.
/// </summary>
public class GameUtility
{
	/// <summary>
	/// Shuffles the first count entries of array in place by swapTimes random swaps; the entries
	/// from count on are left where they are. With count below 2 nothing changes.
	/// </summary>
	public static void ShuffleArrayRandom(ref int[] array, int count, int swapTimes)
	{
		if (array == null)
		{
			return;
		}
		if (count > array.Length)
		{
			count = array.Length;
		}
		if (count < 2)
		{
			return;
		}
		for (int i = 0; i < swapTimes; i++)
		{
			int a = Random.Range(0, count);
			int b = Random.Range(0, count);
			if (a == b)
			{
				continue;
			}
			int tmp = array[a];
			array[a] = array[b];
			array[b] = tmp;
		}
	}
}
