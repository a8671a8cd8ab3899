/*
 * Holds pending notifications in insertion order and hands one at a time to the NotificationCenter
 * singleton: the oldest, or the oldest matching a message, a sender or both. Items still pending
 * go back to the pool on Clear or when the object is destroyed.
 */
using System.Collections.Generic;

using UnityEngine;

public class NotificationQueue : SceneSingleton<NotificationQueue> {
	private List<Notification> items   = new List<Notification>();

	public void Enqueue(Notification notification) {
		items.Add(notification);
	}

	public bool Dequeue() {
		// The predicate accepts every item, so this picks the oldest one; on an empty list Find
		// yields the default value, Remove returns false and nothing is sent.
		var found = items.Find((item) => { return true; });

		if (items.Remove(found)) {
			SceneSingleton<NotificationCenter>.Instance.SendNotification(found);
			return true;
		}
		return false;
	}

	public bool Dequeue(string message) {
		var found = items.Find((item) => { return item.message == message; });

		if (items.Remove(found)) {
			SceneSingleton<NotificationCenter>.Instance.SendNotification(found);
			return true;
		}
		return false;
	}

	public bool Dequeue(GameObject sender) {
		var found = items.Find((item) => { return item.sender == sender; });

		if (items.Remove(found)) {
			SceneSingleton<NotificationCenter>.Instance.SendNotification(found);
			return true;
		}
		return false;
	}

	public bool Dequeue(string message, GameObject sender) {
		var found = items.Find((item) => { return item.message == message && item.sender == sender; });

		if (items.Remove(found)) {
			SceneSingleton<NotificationCenter>.Instance.SendNotification(found);
			return true;
		}
		return false;
	}

	public void Clear() {
		// Items are handed back to the pool before the list drops them.
		items.ForEach((item) => {
			Pool<Notification>.Destroy(item);
		});

		items.Clear();
	}

	void OnDestroy() {
		Clear();
	}
}
