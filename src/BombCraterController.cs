using UnityEngine;

/// <summary>
/// A pooled crater left by an explosion; it goes back to the pool after its life time.
/// </summary>
public class BombCraterController : MonoBehaviour
{
    public void Init(float lifeTime, float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
        Invoke("Release", lifeTime);
    }

    void Release()
    {
        MyPool.Destroy(gameObject);
    }
}
