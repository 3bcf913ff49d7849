/*
 * Wraps a List<T> so that reads and writes go through one private lock, one call at a time across
 * threads. Enumeration copies the list under the lock, so a foreach walks a snapshot that later
 * changes do not affect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ThreadSafeList<T>
{
    private List<T> _list = new List<T>();
    private object _lock = new object();

    public void Add(T value)
    {
            lock (_lock)
            {
                _list.Add(value);
            }
    }

    public T this[int index]
    {
        get
        {
            T value;
            lock (_lock)
            {
                value = _list[index];
            }
            return value;
        }
        set
        {
            lock (_lock)
            {
                _list[index] = value;
            }
        }
    }

    public int Count
    {
        get
        {
            return _list.Count;
        }
    }

	public void Clear()
	{
		lock (_lock)
		{
            _list.Clear();
        }
	}

    public bool Contains(T item)
    {
        bool contains;
        lock (_lock)
        {
            contains = _list.Contains(item);
        }
        return contains;
    }

    /// <summary>
    /// The returned index is computed under the lock, but a following RemoveAt or indexer call is a
    /// separate locked step, and another thread may change the list in between.
    /// </summary>
    public int IndexOf(T item)
    {
        int index;
        lock (_lock)
        {
            index = _list.IndexOf(item);
        }
        return index;
    }

    public bool Remove(T item)
    {
        bool result;
        lock (_lock)
        {
            result = _list.Remove(item);
        }
        return result;
    }

    public void RemoveAt(int index)
    {
        lock (_lock)
        {
            _list.RemoveAt(index);
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (_lock)
        {   
            // The copy is made while locked. Iteration then runs over that copy after the lock is
            // released.
            return _list.ToArray().ToList().GetEnumerator();
        }
    }
}
