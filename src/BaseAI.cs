using UnityEngine;
using game;

/// <summary>
/// The computer player behind a Player in AI mode. It picks a card from the deck, waits until its
/// side holds the coin for it, and drops it somewhere on its own half; Player still checks every
/// limit and resets the pick either way. Picks follow the match id, so a match plays the same way.
/// </summary>
public class BaseAI
{
    /// <summary>
    /// Seconds between two deploys.
    /// </summary>
    private const float DEPLOY_INTERVAL = 2.0f;

    private SIDE _side;
    private Player _player;
    private System.Random _rand;
    private int _selected = -1;
    private float _nextTime;

    public void Start(SIDE side)
    {
        _side = side;
        _player = GameObject.Find(side == SIDE.UP ? "/PlayerUp" : "/PlayerDown").GetComponent<Player>();
        _rand = new System.Random(MatchInfo._matchid);
    }

    public bool updateAI(float time, Props[] onDeck)
    {
        if (time < _nextTime)
        {
            return false;
        }

        if (_selected < 0)
        {
            _selected = _rand.Next(onDeck.Length);
        }

        if (onDeck[_selected] == null)
        {
            _selected = -1;
            return false;
        }

        if (_player.Coin < onDeck[_selected]._coin)
        {
            return false;
        }

        _nextTime = time + DEPLOY_INTERVAL;
        return true;
    }

    public int getSelected()
    {
        return _selected;
    }

    /// <summary>
    /// A point on the own half, between the headquarters and the middle of the field.
    /// </summary>
    public Vector3 getSpawnPos(UID uid, UNIT_TYPE type, ATTACK_TYPE attackType)
    {
        float x = _rand.Next(-8, 9);
        float z = _rand.Next(3, 14);
        return new Vector3(x, 0, (_side == SIDE.UP) ? z : -z);
    }

    public void ResetSelected()
    {
        _selected = -1;
    }
}
