/*
 * Spawns a bomb crater at the ground point under the explosion on the first physics step after
 * each enable. It then swaps its update delegate to a no-op, so later steps do nothing until the
 * object is enabled again.
 */
using UnityEngine;

public class ExplosionController : MonoBehaviour
{
  delegate void UPDATE_DLG();

  public float _bombCraterLifeTime = 3.0f;
  public float _bombCraterScale = 1.0f;
  public GameObject _bombCrater;
  UPDATE_DLG _update;

  void OnEnable()
  {
    // Resetting the delegate here means every re-enable spawns exactly one more crater.
    _update = UpdateOnce;
  }

  void FixedUpdate()
  {
    _update();
  }

  void UpdateOnce()
  {
    if (_bombCrater != null)
    {
      GameObject bombCrater = MyPool.Instantiate(_bombCrater, new Vector3(transform.position.x, 0, transform.position.z), Quaternion.identity);
      bombCrater.GetComponent<BombCraterController>().Init(_bombCraterLifeTime, _bombCraterScale);
    }

    _update = UpdateEmpty;
  }

  void UpdateEmpty() { }
}
