using UnityEngine;

/// <summary>
/// A placement preview made by GameManager.CreateTempUnit. It is not pooled, so Release destroys it.
/// </summary>
public class TempObj
{
    public GameObject obj;
    public int id;

    public TempObj(int id, GameObject obj)
    {
        this.id = id;
        this.obj = obj;
    }

    public void Release()
    {
        Object.Destroy(obj);
    }
}
