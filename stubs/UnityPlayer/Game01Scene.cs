// Stands in for the Game01 (match) scene file and its unit prefabs' scripts: the root objects with the components and values they set.
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

static class Game01Scene
{
    const int DECK_COUNT = 8;
    const int EMOTICON_COUNT = 6;

    // The controller each unit prefab carries; a prefab not listed gets the plain UnitController.
    static readonly Dictionary<UID, Type> Controllers = new Dictionary<UID, Type>
    {
        { UID.Headquarter, typeof(HeadquarterController) }, { UID.CommandPost, typeof(CommandPostController) },
        { UID.US_Nest, typeof(NestController) }, { UID.German_Nest, typeof(NestController) },
        { UID.MGBunker, typeof(MGBunkerController) }, { UID.ATBunker, typeof(MGBunkerController) },
        { UID.Mine, typeof(MineController) }, { UID.Flare, typeof(FlareController) },
        { UID.FlameSmall, typeof(FlameZoneController) }, { UID.FlameBig, typeof(FlameZoneController) },
        { UID.US_Flame, typeof(FlameController) }, { UID.German_Flame, typeof(FlameController) },
        { UID.US_Grenade, typeof(GrenadeController) }, { UID.German_Grenade, typeof(GrenadeController) },
        { UID.MortarShell, typeof(ProjectileController) }, { UID.HowitzerShell, typeof(ProjectileController) },
        { UID.US_GrenadeShell, typeof(ProjectileController) }, { UID.German_GrenadeShell, typeof(ProjectileController) },
        { UID.US_Fighter, typeof(FighterController) }, { UID.German_Fighter, typeof(FighterController) },
        { UID.US_FighterBomb, typeof(FighterBombController) }, { UID.German_FighterBomb, typeof(FighterBombController) },
    };

    public static void Build()
    {
        // Each unit prefab holds its model's renderer. A blank prefab adds the script it is asked for; the rest
        // get UnitController when the view is made.
        foreach (UID uid in Enum.GetValues(typeof(UID)))
            if (uid.CheckPrefab()) Res.GetPrefab(uid).GetComponent<MeshRenderer>();
        // In Unity, GetComponent only looks up an attached component and gives null when there is
        // none. It never attaches one. These calls, like the one above, rely on the blank prefabs
        // behaving otherwise.
        foreach (var pair in Controllers) Res.GetPrefab(pair.Key).GetComponent(pair.Value);

        new GameObject("MyPool").AddComponent<MyPool>();

        var res = new GameObject("ResManager").AddComponent<ResManager>();
        res._nationSpriteMap = Sprites(Str.USMarkBlue, Str.USMarkRed, Str.GermanMarkBlue, Str.GermanMarkRed);
        res._rankSpriteMap = Sprites(Str.rank01, Str.rank02, Str.rank03, Str.rank04, Str.rank05);
        res._unitSpriteMap = new List<ResManager.MySprite>();
        foreach (UID uid in Enum.GetValues(typeof(UID)))
            if (uid.CheckPrefab()) res._unitSpriteMap.Add(new ResManager.MySprite { name = uid.ToString() });
        res._redSpriteMap = new List<ResManager.MySprite>();
        res._blueSpriteMap = new List<ResManager.MySprite>();
        for (int i = 1; i <= CONSTANT.MAX_BOOST + 1; i++)
        {
            res._redSpriteMap.Add(new ResManager.MySprite { name = Str.level_red + i });
            res._blueSpriteMap.Add(new ResManager.MySprite { name = Str.level_blue + i });
        }

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 30, 0);
        camera.transform.rotation = Quaternion.Euler(60, 0, 0);
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<CameraShake>();
        camera.AddComponent<AudioSource>();

        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("PlayerUp").AddComponent<Player>()._side = SIDE.UP;
        new GameObject("PlayerDown").AddComponent<Player>()._side = SIDE.DOWN;

        if (MatchInfo._gameMode == GAME_MODE.REPLAY) BuildReplayUI();
        else BuildUI();

        new GameObject("GameNetworkHandler").AddComponent<GameNetworkHandler>();
        new GameObject("FogOfWar").AddComponent<FogOfWar>();
    }

    static void BuildUI()
    {
        var canvas = new GameObject("UICanvas");
        var ui = canvas.AddComponent<GameUI>();
        ui.creates = new Sprite[3];
        Popups(canvas);
        Child(canvas, "BigTimedMessagePopup").AddComponent<TimedPopup>().gameObject.SetActive(false);
        foreach (string name in new[] { "OpponentEmoticon", "MyEmoticon" })
            Child(canvas, name).AddComponent<Emoticon>().emoticons = new Sprite[EMOTICON_COUNT];
        Child(canvas, "Time").AddComponent<Text>().gameObject.AddComponent<GameUITime>();
        Deck(Child(canvas, "Deck"), "Deck");
    }

    static void BuildReplayUI()
    {
        var canvas = new GameObject("UICanvasReplay");
        var ui = canvas.AddComponent<ReplayUI>();
        ui._pauseSprites = new Sprite[2];
        ui._speedSprites = new Sprite[5];
        Popups(canvas);
        Child(canvas, "Time").AddComponent<Text>().gameObject.AddComponent<GameUITime>();
        var fogs = Child(canvas, "ButtonRight");
        foreach (string name in new[] { "ToggleRed", "ToggleBlue" })
        {
            var toggle = Child(fogs, name).AddComponent<Toggle>();
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(on => ui.ToggleFog());
        }
        Deck(Child(canvas, "UpDeck"), "DeckReplay");
        Deck(Child(canvas, "DownDeck"), "DeckReplay");
    }

    // The start popup closes itself over the intro; the timed message popups wait hidden.
    static void Popups(GameObject canvas)
    {
        Child(canvas, "StartPopup").AddComponent<TimedPopup>()._timeout = 3.0f;
        Child(canvas, "TimedMessagePopup").AddComponent<TimedPopup>().gameObject.SetActive(false);
    }

    // Deck slots 1..8, each with its cooldown button wired to slot index 0..7.
    static void Deck(GameObject deck, string prefix)
    {
        for (int i = 0; i < DECK_COUNT; i++)
        {
            var unit = Child(Child(deck, prefix + (i + 1)), "Unit");
            unit.AddComponent<Image>();
            unit.AddComponent<Button>();
            unit.AddComponent<CoolTimeButton>()._index = i;
        }
    }

    static List<ResManager.MySprite> Sprites(params string[] names)
    {
        var list = new List<ResManager.MySprite>();
        foreach (string name in names) list.Add(new ResManager.MySprite { name = name });
        return list;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
