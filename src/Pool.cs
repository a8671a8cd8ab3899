using System;
using System.Collections.Generic;

/// <summary>
/// Keeps released objects for reuse: Instantiate takes one back or makes a new one, Destroy
/// resets it through Dispose and returns it.
/// </summary>
public class Pool<T> : IDisposable where T : Pool<T>, new()
{
    private static readonly Stack<T> _free = new Stack<T>();

    public static T Instantiate()
    {
        return _free.Count > 0 ? _free.Pop() : new T();
    }

    public static void Destroy(T obj)
    {
        obj.Dispose();
        _free.Push(obj);
    }

    public virtual void Dispose()
    {
    }
}
