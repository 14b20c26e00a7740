// Replacement for NGUI's BetterList<T>: a list that exposes its backing array and element count.
using System.Collections.Generic;

public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	public T[] buffer;
	public int size = 0;

	public int Count { get { return size; } }

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		if (buffer != null)
		{
			for (int i = 0; i < size; ++i)
				yield return buffer[i];
		}
	}

	private void AllocateMore()
	{
		T[] newList = (buffer != null) ? new T[System.Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0)
			System.Array.Copy(buffer, newList, size);
		buffer = newList;
	}

	public void Clear() { size = 0; }

	public void Release() { size = 0; buffer = null; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
			AllocateMore();
		buffer[size++] = item;
	}

	public void Insert(int index, T item)
	{
		if (buffer == null || size == buffer.Length)
			AllocateMore();
		if (index > -1 && index < size)
		{
			for (int i = size; i > index; --i)
				buffer[i] = buffer[i - 1];
			buffer[index] = item;
			++size;
		}
		else
		{
			Add(item);
		}
	}

	public bool Contains(T item)
	{
		return IndexOf(item) != -1;
	}

	public int IndexOf(T item)
	{
		if (buffer == null)
			return -1;
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i)
		{
			if (comparer.Equals(buffer[i], item))
				return i;
		}
		return -1;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index == -1)
			return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (buffer != null && index > -1 && index < size)
		{
			--size;
			for (int i = index; i < size; ++i)
				buffer[i] = buffer[i + 1];
			buffer[size] = default(T);
		}
	}

	// Removes and returns the last item (default when empty).
	public T Pop()
	{
		if (buffer != null && size != 0)
		{
			T val = buffer[--size];
			buffer[size] = default(T);
			return val;
		}
		return default(T);
	}

	// Returns the last item without removing it (default when empty).
	public T Peek()
	{
		return (buffer != null && size != 0) ? buffer[size - 1] : default(T);
	}

	// A new array holding exactly the items in the list.
	public T[] ToArray()
	{
		T[] result = new T[size];
		if (size > 0)
			System.Array.Copy(buffer, result, size);
		return result;
	}

	// Stable insertion sort, as in the library: items that compare equal keep their order.
	public void Sort(CompareFunc comparer)
	{
		for (int i = 1; i < size; ++i)
		{
			T item = buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(buffer[j], item) > 0)
			{
				buffer[j + 1] = buffer[j];
				--j;
			}
			buffer[j + 1] = item;
		}
	}
}
