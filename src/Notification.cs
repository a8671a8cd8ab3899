/*
 * Pooled message object passed from a sender to its observers: Instantiate takes an instance from
 * Pool<Notification> and fills message and sender, and Dispose resets the fields so the instance
 * can be reused.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// Sender에서 Notification을 생성하여 전송하면,
// Observer는 Notification을 수신하여 message를 확인하여
// 원하는 method 호출.
public class Notification : Pool<Notification> {
  public string message;
  public GameObject sender;
  public IDictionary userInfo = new Dictionary<string, object>();

  public Notification() {
  }

  public override void Dispose() {
    this.message = null;
    this.sender = null;
    // A new dictionary is assigned instead of clearing the old one, so a receiver still holding
    // the previous userInfo keeps its entries.
    this.userInfo = new Dictionary<string, object>();
  }

  public static Notification Instantiate(string message, GameObject sender) {
    Notification notification = Pool<Notification>.Instantiate();
    notification.message = message;
    notification.sender = sender;
    return notification;
  }
}
