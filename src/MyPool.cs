/*
 * Recycles game objects per prefab instead of creating and destroying them. One scene instance
 * registers itself in Awake, and the static Instantiate and Destroy wrappers route to it, so they
 * need that Awake to have run. Objects are grouped by the prefab's instance id. Acquiring
 * reactivates the first inactive member of the group or clones a new one. Releasing only
 * deactivates the object, and that is what makes it reusable.
 */
using UnityEngine;
using System.Collections.Generic;


public class MyPool : MonoBehaviour
{
  /// <summary>
  /// Set by the last MyPool to run Awake; null until then.
  /// </summary>
  protected static MyPool _instance = null;
  public static MyPool Instance
  {
    get
    {
      return _instance;
    }
  }

  public static GameObject Instantiate(GameObject org)
  {
    return Instance.Acquire(org);
  }

  public static GameObject Instantiate(GameObject org, Vector3 position, Quaternion rotation)
  {
    return Instance.Acquire(org, position, rotation);
  }


  public static void Destroy(GameObject obj)
  {
    Instance.Release(obj);
  }



  //------------------
  // MonoBehaviour
  //------------------
  void Awake()
  {
    _instance = this;
  }



  //------------------
  // mine
  //------------------
  private Dictionary<int, List<GameObject>> _pool = new Dictionary<int, List<GameObject>>();
  /// <summary>
  /// Maps prefab names to instance ids; only Release reads it, to check that an object's name
  /// without the clone suffix matches a pooled prefab.
  /// </summary>
  private Dictionary<string, int> _debugName = new Dictionary<string, int>();


  private GameObject GetPooledObject(GameObject org)
  {
    List<GameObject> list;
    int instanceId = org.GetInstanceID();
    if (!_pool.TryGetValue(instanceId, out list)) {
      list = new List<GameObject>();
      _pool.Add(instanceId, list);
      _debugName[org.name] = org.GetInstanceID();
    }

    // An object counts as free when it is not active in the hierarchy; the first such object found
    // is reused.
    for (int i = 0; i < list.Count; ++i) {
      // find object that isn't active
      if (!list[i].activeInHierarchy) {
        // it's inactive so return it
        list[i].SetActive(true);
        return list[i];
      }
    }

    // no inactive object where found in the pool, so create a new one.
    var obj = Object.Instantiate(org) as GameObject;
    list.Add(obj);
    return obj;
  }


  public GameObject Acquire(GameObject org)
  {
    GameObject obj = GetPooledObject(org);
    return obj;
  }


  public GameObject Acquire(GameObject org, Vector3 position, Quaternion rotation)
  {
    GameObject obj = GetPooledObject(org);

    // The transform is set after the object has already been activated, so its enable callbacks
    // run before it is moved.
    obj.transform.position = position;
    obj.transform.rotation = rotation;
    return obj;
  }


  public void Release(GameObject obj)
  {
    // Deactivation alone makes an object the pool created available again; the name check below
    // only logs and does not stop the release.
    obj.SetActive(false);
    int instanceId;
    if (!_debugName.TryGetValue(obj.name.Replace("(Clone)", ""), out instanceId)) {
      Debug.LogError(">>>>> not pooled object: " + obj.name);
    }
  }


  public void DebugPrint()
  {
  }
}
