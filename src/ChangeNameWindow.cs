/*
 * Lets the player request a new name. Confirming sends a name request and sets a shared waiting
 * flag. The Name_Close reply then either shows a name-taken message or closes the window.
 */
using UnityEngine;
using Zallelor;

public class ChangeNameWindow : MonoBehaviour {

    public UILabel labelNameEdit;
    public UILabel labelMessage;

    void Start()
    {
        NotificationCenter center = SceneSingleton<NotificationCenter>.Instance;
        if(center != null)
        {
            center.AddObserver(On_Name_Close, Message.Name_Close);
        }
    }


    void OnDestroy()
    {
        NotificationCenter center = SceneSingleton<NotificationCenter>.Instance;
        if (center != null)
        {
            center.RemoveObserver(On_Name_Close);
        }
    }

    public void On_Name_Close(Notification notification)
    {
        int result = (int)notification.userInfo["result"];

        // A result of 0 keeps the window open with a message that the name is already in use; any
        // other result closes it.
        if (result == 0)
        {
            labelMessage.text = "이미 사용중인 이름입니다.";
        }
        else
        {
            OnCloseButtonClicked();
        }
    }

    public void OnCloseButtonClicked()
    {
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Popup_Close, this.gameObject);
        Destroy(this.gameObject);
    }

    public void OnConfirmButtonClicked()
    {
        string name = labelNameEdit.text;
        // An empty entry closes the window without sending a request.
        if(string.IsNullOrEmpty(name))
        {
            //잘못된 이름, 문자열
            SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Popup_Close, this.gameObject);
            Destroy(this.gameObject);
            return;
        }

        // The flag is set before sending, so further clicks while a reply is pending only log and
        // return.
        if(FlagManager.IsWaitingNameAck)
        {
            Debug.Log("이름 설정을 중복으로 진행 할 뻔 했음");
            return;
        }
        FlagManager.IsWaitingNameAck = true;

        Debug.Log("New Name is " + name);
        MiniCombatProtocol.NameReq req = new MiniCombatProtocol.NameReq();
        req.Name = name;
        Singleton<PacketHandler>.Instance.Send(req);
    }    
}
