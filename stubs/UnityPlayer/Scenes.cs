// Stands in for the Unity scene files: creates each scene's root objects with the components and values the scene would hold.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Build(string name)
    {
        switch (name)
        {
            case "Start":
                new GameObject("LogCollector").AddComponent<LogCollector>();
                Camera();
                new GameObject("Canvas").transform.Find("Text").gameObject.AddComponent<Text>();
                // Unity's AddComponent leaves object fields null, yet the next two lines expect
                // both windows already set.
                var starter = new GameObject("Starter").AddComponent<Starter>();
                starter.DisconnectedWindow.SetActive(false);
                starter.UpdateWindow.SetActive(false);
                break;
            case "Main":
                Camera();
                MainScene.Build();
                break;
            case "Game01":
                Game01Scene.Build();
                break;
            default:
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the build.");
                break;
        }
    }

    static void Camera()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }
}
