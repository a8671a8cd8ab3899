/*
 * A list whose additions and removals are staged and only take effect when Synchronize is called.
 * This lets code enumerate or ForEach the live elements while items are added or removed, without
 * the collection changing mid-iteration. Count, Find, FindAll and enumeration see only
 * synchronized elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class AsyncList<T> : IEnumerable<T>
{
    private List<T> _pendings = new List<T>();
    private List<T> _elements = new List<T>();
    private List<T> _disposables = new List<T>();

    public AsyncList()
    {
    }

    public void Add(T obj)
    {
        _pendings.Add(obj);
    }

    /// <summary>
    /// Cancels a pending add and, if the item is live, schedules its removal once. A live item
    /// stays visible until Synchronize.
    /// </summary>
    public void Remove(T obj)
    {
        if (_pendings.Contains(obj))
        {
            _pendings.Remove(obj);
        }

        if (_elements.Contains(obj) && _disposables.Contains(obj) == false)
        {
            _disposables.Add(obj);
        }
    }

    public void RemoveAll(Predicate<T> match)
    {
        _pendings.RemoveAll(match);
        _disposables.AddRange(_elements.FindAll(item => _disposables.Contains(item) == false && match(item)));
    }

    public void Clear()
    {
        _pendings.Clear();
        _elements.Clear();
        _disposables.Clear();
    }

    public void ForEach(Action<T> action)
    {
        _elements.ForEach(action);
    }

    public T Find(Predicate<T> match)
    {
        return _elements.Find(match);
    }

    public List<T> FindAll(Predicate<T> match)
    {
        return _elements.FindAll(match);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _elements.GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _elements.GetEnumerator();
    }

    public int Count
    {
        get
        {
            return _elements.Count;
        }
    }

    /// <summary>
    /// Removals are applied before additions, so an item removed and then re-added before one
    /// Synchronize ends up present.
    /// </summary>
    public void Synchronize()
    {
        foreach (var item in _disposables)
        {
            _elements.Remove(item);
        }
        _disposables.Clear();

        foreach (var item in _pendings)
        {
            _elements.Add(item);
        }
        _pendings.Clear();
    }
}
