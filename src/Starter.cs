using MiniCombatProtocol;
using CommonData = MiniCombatServer.CommonData;
using Zallelor;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Starter : MonoBehaviour
{
    private AsyncOperation async;
    private ProtocolDispatcher dispatcher = new ProtocolDispatcher();
    private string datafile = string.Empty;
    private string appUrl = string.Empty;

    public Text StatusMessage;
    public Slider LoadingProgressBar;
    public GameObject DisconnectedWindow;
    public GameObject UpdateWindow;

    void Awake()
    {
        Initializer.Awake();

        if (FlagManager.IsFirst)
        {
            ProtocolFactory.Register<NewPlayerAck>();
            ProtocolFactory.Register<LoginFailAck>();
            ProtocolFactory.Register<LoginSuccessAck>();
            ProtocolFactory.Register<NameAck>();
            ProtocolFactory.Register<InternalMsg>();
            ProtocolFactory.Register<MatchAck>();
            ProtocolFactory.Register<MatchEndAck>();
            ProtocolFactory.Register<PurchaseAck>();
            ProtocolFactory.Register<SubscriptionAck>();
            ProtocolFactory.Register<UnitRefreshAck>();
            ProtocolFactory.Register<UnitRefreshByGoldAck>();
            ProtocolFactory.Register<GoldByAdvertisementAck>();
            ProtocolFactory.Register<SaveDeckAck>();
            FlagManager.IsFirst = false;
            AnalyticsEvents.StartScene(StartScene.CleanStart);
        }
        else
        {
            AnalyticsEvents.StartScene(StartScene.Restore);
        }
        FlagManager.Initialize();

        dispatcher.Register<NewPlayerAck>(OnNewPlayerAck);
        dispatcher.Register<LoginFailAck>(OnLoginFailAck);
        dispatcher.Register<LoginSuccessAck>(OnLoginSuccessAck);
        dispatcher.Register<InternalMsg>(OnInternalMsg);
    }

    void Start()
    {
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            Localization.language = "Korean";
        }
        else
        {
            Localization.language = "English";
        }

        StatusMessage.text = Localization.Get("INITIALIZING");
        GameObject.Find("Canvas/Text").GetComponent<Text>().text = Localization.Get("COMPANY_NAME");
        Initializer.Init();

        // Init Common Data
        TextAsset textData = Resources.Load<TextAsset>("Data/PlayerLevelUpTable");
        CommonData.PlayerLevelUpTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/ArenaInfoTable");
        CommonData.ArenaInfoTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/CardGradeInfoTable");
        CommonData.CardGradeInfoTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/GoldShopTable");
        CommonData.GoldShopTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/SubscriptionTable");
        CommonData.SubscriptionTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/CardShopTable");
        CommonData.CardShopTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/PurchaseTable");
        CommonData.PurchaseTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/CardUpGradeTable");
        CommonData.CardUpGradeTable.Initialize(JNode.LoadFromString(textData.text));

        textData = Resources.Load<TextAsset>("Data/CrateInfoTable");
        CommonData.CrateInfoTable.Initialize(JNode.LoadFromString(textData.text));

        Invoke("StartLogin", 0.2f);
    }

    void StartLogin()
    {
        datafile = Path.Combine(MyLoggerUtil.GetLogDir(), "data.dat");
        if (File.Exists(datafile))
        {
            Login();
        }
        else
        {
            CreateNewPlayer();
        }
    }

    private bool ConnectToServer()
    {
        StatusMessage.text = Localization.Get("CONNECTING_GAMESERVER");
        if (false == Singleton<PacketHandler>.Instance.Connect())
        {
            StatusMessage.text = string.Empty;

            OpenDisconnectedWindow();

            return false;
        }

        return true;
    }

    private void OpenDisconnectedWindow()
    {
        DisconnectedWindow.transform.Find("RetryButton/Text").GetComponent<Text>().text = Localization.Get("RETRY");
        DisconnectedWindow.transform.Find("CloseButton/Text").GetComponent<Text>().text = Localization.Get("CLOSE");
        DisconnectedWindow.transform.Find("MessageBackground/Message").GetComponent<Text>().text = Localization.Get("RETRY_CONNECT");
        DisconnectedWindow.SetActive(true);
    }

    private void Login()
    {
        if (false == ConnectToServer())
        {
            return;
        }

        LoginReq req = new LoginReq();
        req.Guid = File.ReadAllText(datafile).Trim();
        req.Version = Application.version;

#if UNITY_AMAZON
        req.Store = StoreInfo.AmazonStore;
#elif UNITY_ANDROID
        req.Store = StoreInfo.GooglePlayStore;
#elif UNITY_IOS
        req.Store = StoreInfo.AppStore;
#endif



        MemoryStorage.Userid = req.Guid;
        StatusMessage.text = Localization.Get("REQUEST_PLAYER_DATA");
        Singleton<PacketHandler>.Instance.Send(req);
    }

    private void CreateNewPlayer()
    {
        if (false == ConnectToServer())
        {
            return;
        }

        NewPlayerReq req = new NewPlayerReq();
        req.ClientNow = System.DateTime.Now;
        Singleton<PacketHandler>.Instance.Send(req);
    }

    void Update()
    {
        if (null != async)
        {
            LoadingProgressBar.value = async.progress;
        }

        IPacket packet = Singleton<PacketHandler>.Instance.Dequeue();
        if (null == packet)
        {
            return;
        }
        dispatcher.OnDispatch(Singleton<PacketHandler>.Instance.GetSession(), packet);
    }

    void OnNewPlayerAck(Session session, IPacket packet)
    {
        NewPlayerAck ack = packet as NewPlayerAck;
        Debug.Log("OnNewPlayerAck: " + ack.Guid);
        if (false == ack.Result)
        {
            StatusMessage.text = Localization.Get("FAILED_TO_CREATE_NEW_PLAYER");
            return;
        }

        using (StreamWriter writer = File.CreateText(datafile))
        {
            writer.WriteLine(ack.Guid);
        }
        Login();
    }

    void OnLoginFailAck(Session session, IPacket packet)
    {
        LoginFailAck ack = packet as LoginFailAck;
        Debug.Log("OnLoginFailAck: " + ack.Result);
        switch (ack.Result)
        {
            case LoginFailReason.NeedAppUpdate:
                appUrl = ack.Detail;
                UpdateWindow.transform.Find("OkButton/Text").GetComponent<Text>().text = Localization.Get("YES");
                UpdateWindow.transform.Find("CloseButton/Text").GetComponent<Text>().text = Localization.Get("CLOSE");
                UpdateWindow.transform.Find("MessageBackground/Message").GetComponent<Text>().text = Localization.Get("UPGRADE_APP");
                UpdateWindow.SetActive(true);
                break;
            case LoginFailReason.InvalidGuidFormat:
                StatusMessage.text = Localization.Get("FAILED_TO_LOGIN");
                break;
            case LoginFailReason.NoPlayerData:
                StatusMessage.text = Localization.Get("FAILED_TO_LOGIN");
                break;
        }
    }

    void OnLoginSuccessAck(Session session, IPacket packet)
    {
        LoginSuccessAck ack = packet as LoginSuccessAck;

        MemoryStorage.SetGameData(ack.Data);
        MemoryStorage.UnitRefreshTimeSpan = ack.UnitRefresh;
        MemoryStorage.SubscriptionTimeSpan = ack.Subscription;

        StartCoroutine("LoadMainScene");
    }

    IEnumerator LoadMainScene()
    {
        async = SceneManager.LoadSceneAsync("Main");
        yield return async;
    }

    void OnInternalMsg(Session session, IPacket packet)
    {
        StatusMessage.text = string.Empty;
        OpenDisconnectedWindow();
    }

    // Waits, then loads the Start scene again to reconnect.
    IEnumerator LoadStartSceneAfter(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        SceneManager.LoadScene("Start");
    }

    public void LoadStartScene()
    {
        DisconnectedWindow.SetActive(false);
        StatusMessage.text = Localization.Get("CONNECTING_GAMESERVER");
        StartCoroutine(LoadStartSceneAfter(1));
    }

    public void OpenUpdateURL()
    {
        Application.OpenURL(this.appUrl);
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    void OnApplicationQuit()
    {
        Singleton<PacketHandler>.Instance.Close();

    }
}
