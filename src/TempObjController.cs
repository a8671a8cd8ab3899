using UnityEngine;

/// <summary>
/// Marks a unit prefab made into a placement preview (SetTemp); it has no behaviour of its own.
/// </summary>
public class TempObjController : MonoBehaviour
{
}
