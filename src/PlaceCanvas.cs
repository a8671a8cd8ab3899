/*
 * Shows a progress bar for a unit being placed, filling over a given number of frames. Create
 * takes a bar from the pool, Init resets it and adds it to a static list, and UpdateAll advances
 * each listed bar once per call. A bar past its last frame removes itself from the list and
 * returns to the pool. Each update also moves the bar off-screen when the fog reports its cell as
 * not visible and moves it back when it is.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using game;
using d2;

public class PlaceCanvas : MonoBehaviour
{
  /// <summary>
  /// Hiding moves the bar far away instead of deactivating it, because deactivation is what marks
  /// an object free in the pool.
  /// </summary>
  private static Vector3 HIDE_POS = new Vector3(-1000, -1000, -1000);

  // static
  private static GameObject _pfPlaceCanvas;
  private static List<PlaceCanvas> _list = new List<PlaceCanvas>();

  /// static api

  // maxframe에 맞춰 진행되는 progress. update에서 업데이트함
  public static void Create(Vector pos, SIDE side, int placeFrame)
  {
    if (_pfPlaceCanvas == null) {
      _pfPlaceCanvas = Resources.Load("Prefabs/PlaceCanvas") as GameObject;
    }

    // The bar is placed at height 3 above the given position.
    Vector3 pos3 = pos.ToVector3(3);
    GameObject clone = MyPool.Instantiate(_pfPlaceCanvas, pos3, Quaternion.identity);
    var bar = clone.GetComponent<PlaceCanvas>();
    bar.Init(pos, pos3, side, placeFrame);
  }

  

  public static void UpdateAll()
  {
    // Backwards, so a bar that releases itself does not make the next one skip this update.
    for (int i = _list.Count - 1; i >= 0; --i) {
      _list[i].UpdateProgress();
    }
  }


  public static void Clear()
  {
    // Only forgets the bars; it does not return them to the pool.
    _list.Clear();
  }




  //-------------------
  // dynamic
  //-------------------
  const float PLACE_Y = 3.0f;
  
  private Image _progressImage;

  // progress
  private Vector _pos;
  private Vector3 _pos3;
  private bool _show;
  private int _curFrame;
  private int _lifeFrame;


  void Awake()
  {
    _progressImage = transform.Find("PlaceProgress").gameObject.GetComponent<Image>();
  }

  public void UpdateProgress()
  {
    // position, progress
    SetProgress(System.Convert.ToSingle(_curFrame) / _lifeFrame);

    // visiblity
    ShowOrHide();

    // Example with placeFrame 4: the fill goes 0, 0.25, 0.5, 0.75 and 1 over five updates, and the
    // fifth update releases the bar.
    if (++_curFrame > _lifeFrame) {
      Release();
    }
  }


  public void Init(Vector pos, Vector3 pos3, SIDE side, int placeFrame)
  {
    _pos = pos;
    _pos3 = pos3;
    _curFrame = 0;
    _lifeFrame = placeFrame;

    _progressImage.color = (side == SIDE.UP) ? VIEW_CONSTANT.UP_COLOR : VIEW_CONSTANT.DOWN_COLOR;
    _progressImage.fillAmount = 0.0f;
    transform.LookCamera();
    // _show starts true because the pooled clone already sits at pos3, so ShowOrHide only has to
    // move it away if its cell is hidden.
    _show = true;
    ShowOrHide();

    // register to game
    _list.Add(this);
  }


  public void SetProgress(float progress)
  {
    _progressImage.fillAmount = progress;
  }


  public void Release()
  {
    // The bar leaves the list first and is then deactivated for reuse.
    _list.Remove(this);
    MyPool.Destroy(gameObject);
  }


  void OnDisable()
  {
    CancelInvoke(); 
  }

  void ShowOrHide()
  {
    if (Fog.GetCellVisible(_pos)) {
      if (!_show) {
        transform.position = _pos3;
        _show = true;
      }
    } else {
      if (_show) {
        transform.position = HIDE_POS;
        _show = false;
      }
    }

  }
}
