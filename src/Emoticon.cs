/*
 * Shows an emoticon sprite on a child UI image and deactivates its own game object three seconds
 * after the most recent Set call. Each new Set restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Emoticon : MonoBehaviour
{
  private Image _image;
  public Sprite[] emoticons;
  private const float EMOTICON_TIME = 3.0f;
  private float _endTime = -1.0f;

  void Awake()
  {
    _image = transform.Find("Background/Image").gameObject.GetComponent<Image>();
  }

  public void Set(sbyte emoticon)
  {
    // A positive _endTime marks the timer as running, and Update resets it to -1 once it fires.
    _endTime = Time.time + EMOTICON_TIME;
    _image.sprite = GetSprite(emoticon);
  }

  void Update()
  {
    if (_endTime > 0.0f && _endTime <= Time.time)
    {
      gameObject.SetActive(false);
      _endTime = -1.0f;
    }
  }

  public Sprite GetSprite(int emoticon)
  {
    // Ids are 1-based, so id 1 maps to emoticons[0].
    return emoticons[emoticon - 1];
  }

  public static int FromId(int id)
  {
    return id;
  }
}
