/*
 * Runs an options popup. Start fills the identity labels, using an ID read from a file in the log
 * directory, the DB id and the app version. It also shows whether the name can still be changed
 * and the current language, and loads the BGM and effect toggles from PlayerPrefs. The toggle
 * handlers flip a flag, persist it and redraw through UpdateUI. Name state is refreshed on each
 * Name_Changed notification, subscribed in Awake and unsubscribed in OnDestroy.
 */
using System.IO;
using MiniCombatProtocol;
using UnityEngine;

public class OptionWindow : MonoBehaviour
{
    public UILabel guidLabel;
    public UILabel buildNumberLabel;
    public UILabel buildVersionLabel;
    public GameObject changeNameButton;
    public UILabel changeNameLabel;

    public UISprite bgmBgSprite;
    public UISprite bgmIconSprite;
    public UILabel bgmLabel;

    public UISprite effectBgSprite;
    public UISprite effectIconSprite;
    public UILabel effectLabel;

    public UILabel languageLabel;

    /// <summary>
    /// These mirror the stored prefs; UpdateUI reads only these flags, so they must be set before
    /// it runs.
    /// </summary>
    private bool _bgm;
    private bool _sfx;

    private void Awake()
    {
        var instance = SceneSingleton<NotificationCenter>.Instance;
        if (instance != null)
        {
            instance.AddObserver(On_Name_Changed, Message.Name_Changed);
        }
    }

    void OnDestroy()
    {
        var instance = SceneSingleton<NotificationCenter>.Instance;
        if (instance != null)
        {
            // Popup_Close goes out only on destroy; hiding through OnCloseButton sends nothing.
            instance.SendNotification(Message.Popup_Close, gameObject);
            instance.RemoveObserver(On_Name_Changed);
        }
    }
    public void Start()
    {
        // ReadAllText throws if the file is absent, which would end Start before the toggles load.
        var guidValue = File.ReadAllText(Path.Combine(MyLoggerUtil.GetLogDir(), "data.dat")).Trim();
        guidLabel.text = "GUID: " + guidValue; 
        buildNumberLabel.text = "CID: " + MemoryStorage.DbId;
        buildVersionLabel.text = "Ver: " + Application.version;

        if(MemoryStorage.GetEventFlag(EventFlag.FirstNameSetting) == true)
        {
            changeNameLabel.text = Localization.Get("NAME_CHANGED");
            changeNameButton.GetComponent<UISprite>().spriteName = "grey";
            //수정과 동시에 버튼 사라지도록 임시 조치. 레이블만 움직이면 괜찮겠지만, 통짜 스프라이트여서 퍼즐 우측 잔여물이 남음.
            changeNameButton.gameObject.SetActive(false);

        }
        else
        {
            changeNameLabel.text = Localization.Get("NAME_CHANGABLE");
            changeNameButton.GetComponent<UISprite>().spriteName = "blue";
            changeNameButton.gameObject.SetActive(true);
        }
        // Only Korean and English set the label; any other language leaves its existing text.
        switch(Localization.language)
        {   
            case "Korean":
                languageLabel.text = Localization.Get("KOREAN");
                break;

            case "English":
                languageLabel.text = Localization.Get("ENGLISH");
                break;
        }

        //첫 실행 시, bgm, sfx 모두 실행.
        var bgmStatus = PlayerPrefs.GetInt("OPTION_BGM", 1);
        // A missing key reads as 1, so a first run has both on; any stored value other than 1
        // means off.
        if(bgmStatus == 1)
        {
            _bgm = true;
        }
        else
        {
            _bgm = false;
        }

        var sfxStatus = PlayerPrefs.GetInt("OPTION_EFFECT", 1);
        if(sfxStatus == 1)
        {
            _sfx = true;
        }
        else
        {
            _sfx = false;
        }
        
        UpdateUI();
    }

    /// <summary>
    /// On shows green, ON and the On icon; off shows red, OFF and the Off icon.
    /// </summary>
    void UpdateUI()
    {
        if(_bgm)
        {
            bgmBgSprite.spriteName = "green";
            bgmLabel.text = Localization.Get("ON");
            bgmIconSprite.spriteName = "MusicIconOn";
        }
        else
        {
            bgmBgSprite.spriteName = "red";
            bgmLabel.text = Localization.Get("OFF");
            bgmIconSprite.spriteName = "MusicIconOff";
        }

        if(_sfx)
        {
            effectBgSprite.spriteName = "green";
            effectLabel.text = Localization.Get("ON");
            effectIconSprite.spriteName = "SoundIconOn";
        }
        else
        {
            effectBgSprite.spriteName = "red";
            effectLabel.text = Localization.Get("OFF");
            effectIconSprite.spriteName = "SoundIconOff";
        }
    }

    /// <summary>
    /// Start runs once per component, so reopening keeps the in-memory flags rather than rereading
    /// prefs.
    /// </summary>
    public void OnCloseButton()
    {
        gameObject.SetActive(false);
    }

    public void OnOpenButton()
    {
        gameObject.SetActive(true);
    }

    public void OnChangeNameButtonClicked()
    {
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Change_Name_Button_Clicked);
    }

    public void OnBgmButtonClicked()
    {
        _bgm = !_bgm;

        // Writes 1 or 0, matching Start, where only 1 means on; Save flushes at once.
        PlayerPrefs.SetInt("OPTION_BGM", _bgm ? 1 : 0);
        PlayerPrefs.Save();

        UpdateUI();

        if(_bgm == true)
        {
            // The leading slash finds only a root-level object named Sound.
            GameObject.Find("/Sound").GetComponent<AudioSource>().Play();
        }
        else
        {
            GameObject.Find("/Sound").GetComponent<AudioSource>().Stop();
        }
    }

    public void OnEffectButtonClicked()
    {
        _sfx = !_sfx;
        
        PlayerPrefs.SetInt("OPTION_EFFECT", _sfx ? 1 : 0);
        PlayerPrefs.Save();

        // The effect toggle only persists and redraws; no audio changes here.
        UpdateUI();
    }

    /// <summary>
    /// Unlike Start, this sets only the label and visibility, not the grey or blue sprite.
    /// </summary>
    public void On_Name_Changed(Notification notification)
    {
        if(MemoryStorage.GetEventFlag(EventFlag.FirstNameSetting) == true)
        {
            changeNameLabel.text = Localization.Get("NAME_CHANGED");
            changeNameButton.SetActive(false);
        }
        else
        {
            changeNameLabel.text = Localization.Get("NAME_CHANGABLE");
            changeNameButton.SetActive(true);
        }
    }
}
