// Stand-in for NGUI's BetterList<T>: a growable list with its buffer and size open.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] newList = new T[(buffer == null) ? 32 : buffer.Length * 2];
			if (buffer != null)
			{
				System.Array.Copy(buffer, newList, size);
			}
			buffer = newList;
		}
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		if (buffer == null)
		{
			return false;
		}
		for (int i = 0; i < size; ++i)
		{
			if (EqualityComparer<T>.Default.Equals(buffer[i], item))
			{
				return true;
			}
		}
		return false;
	}
}
