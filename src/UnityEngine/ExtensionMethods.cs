/*
 * Adds an Invoke overload that calls a method by name through SendMessage with one argument, after
 * an optional delay that runs as a coroutine on the behaviour.
 */
using System.Collections;

namespace UnityEngine {

public static class ExtensionMethods {
  public static void Invoke(this MonoBehaviour behaviour,
                             string method,
                             object options,
                             float delay) {
    behaviour.StartCoroutine(_invoke(behaviour, method, delay, options));
  }

  static IEnumerator _invoke(this MonoBehaviour behaviour,
                      string method,
                      float delay,
                      object options) {
    // With a delay of zero or less there is no wait, so the message is sent during the
    // StartCoroutine call itself.
    if (0 < delay) {
      yield return new WaitForSeconds(delay);
    }
    behaviour.SendMessage(method, options);
    yield return null;
  }
}
}
