/*
 * Routes server packets for the game scene into game tasks. Start registers two handlers with a
 * private dispatcher, and each Update takes at most one packet from the shared PacketHandler queue
 * and dispatches it with the current session. An internal message posts a disconnect task. A
 * match-end acknowledgement posts an end-with-score task that mixes locally kept scores with
 * server values. Resuming from pause while disconnected reloads the "Start" scene, and quitting
 * closes the packet handler.
 */
using UnityEngine;
using UnityEngine.UI;
using Zallelor;

public class GameNetworkHandler : SceneSingleton<GameNetworkHandler>
{
    ProtocolDispatcher dispatcher = new ProtocolDispatcher();

    void Start()
    {
        dispatcher.Register<MiniCombatProtocol.InternalMsg>(OnInternalMsg);
        dispatcher.Register<MiniCombatProtocol.MatchEndAck>(OnMatchEndAck);
    }

    private void OnInternalMsg(Session session, IPacket packet)
    {
        // The cast result is used without a null check, so this relies on the dispatcher calling
        // the handler only for the type it was registered with.
        MiniCombatProtocol.InternalMsg ack = packet as MiniCombatProtocol.InternalMsg;
        Debug.Log(">>>>> internal msg event: " + ack.Command);
        GameManager.Instance.PostGameTask(new GameTaskDisconnectWithMessage("Server disconnected. OK to restart."));
    }

    private void OnMatchEndAck(Session session, IPacket packet)
    {
        MiniCombatProtocol.MatchEndAck ack = packet as MiniCombatProtocol.MatchEndAck;
        Debug.Log(ack.CmdString);
        Debug.Log(">>>>> OnMatchRewardAck ack.MatchId:" + ack.MatchId);
        Debug.Log(">>>>> OnMatchRewardAck ack.MatchElo:" + ack.MatchElo);
        Debug.Log(">>>>> OnMatchRewardAck ack.Gold:" + ack.Gold);

        // The up and down scores come from the local MatchInfo state, while the rating and gold
        // values come from the acknowledgement.
        GameManager.Instance.PostGameTask(new GameTaskEndWithScore(MatchInfo.Info(game.SIDE.UP)._score, MatchInfo.Info(game.SIDE.DOWN)._score, ack.MatchElo, 0, ack.MatchGold, 0));
    }

    // Update is called once per frame
    void Update()
    {
        // Only one packet is handled per frame, so five queued packets take five frames to drain.
        IPacket packet = PacketHandler.Instance.Dequeue();
        if (packet == null) { return; }

        Debug.Log(">>>>> GameNetworkHandler.FixedUpdate");
        dispatcher.OnDispatch(PacketHandler.Instance.GetSession(), packet);

    }

    void OnApplicationPause(bool pause)
    {
        Debug.Log("GameScene OnApplicationPause: " + pause);

        if (pause)
        {
        }
        else
        {
            // Only resuming acts; pausing just logs.
            if (!PacketHandler.Instance.Connected)
            {
                Debug.Log("GameScene Strinting to load 'Start' scene!!!!!!!");
                UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
            }
        }
    }

    void OnApplicationQuit()
    {
        PacketHandler.Instance.Close();
    }
}
