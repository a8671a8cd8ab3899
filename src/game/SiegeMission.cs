/*
 * Mission won by destroying the enemy headquarters. Init resets scores, fixes the two headquarters
 * positions and subscribes to ON_DIE, and StartByPlayer creates one side's headquarters. Every
 * death message sends a score update and a death notice to the receiver. If the dead unit is a
 * headquarters, the other side's score becomes 1 and the match ends.
 */
using Zallelor;
using MiniCombatProtocol;

namespace game
{
    public class SiegeMission : Mission
    {
        private d2.Vector _positionUp;
        private d2.Vector _positionDown;
        private BaseUnit _hqUp;
        private BaseUnit _hqDown;
		private int _scoreUp;
		private int _scoreDown;

        public const int BUNKER_X_CONST = 500;
        public const int BUNKER_Y_CONST = 500;
        public const int HQ_X_CONST = 0;
        public const int HQ_Y_CONST = 300;     

        public SiegeMission() : base() { }

        override public void Init(IReceiver receiver)
        {
            base.Init(receiver);
			_scoreUp = 0;
			_scoreDown = 0;

			_positionUp = new d2.Vector(0, 1500);
			_positionDown = new d2.Vector(0, -1500);

			// set message routine
			GameLogic.AddReceiver(MESSAGE_TYPE.ON_DIE, this);
        }

		override public void StartByPlayer(SIDE side, int userLevel)
		{
			if (side == SIDE.UP)
			{
				// Each call creates only one side's headquarters. OnMessage reads _hqUp or _hqDown
				// for the dying unit's side, so that side must have been started first.
				_hqUp = GameLogic.CreateUnit(UID.Headquarter, side, Stat.Get(UID.Headquarter, userLevel), _positionUp);
			} else 
			{
				_hqDown = GameLogic.CreateUnit(UID.Headquarter, side, Stat.Get(UID.Headquarter, userLevel), _positionDown);
			}
		}

        override public void OnMessage(object obj)
        {
            // The layout is messageType, side, unitId, matching the array GameLogic.OnMessage
            // builds.
            object[] messages = (object[])obj;

            MESSAGE_TYPE messageType = (MESSAGE_TYPE)messages[0];
            SIDE side = (SIDE)messages[1];
            int unitId = (int)messages[2];

			if (messageType != MESSAGE_TYPE.ON_DIE) return;

			if (side == SIDE.UP)
			{
				if (_hqUp._id == unitId)
				{
					// If the UP headquarters dies, the score is 0 to 1 and the receiver gets
					// END_MATCH first, then ON_SCORE, then ON_DIE.
					_scoreDown = 1;
					EndMatch();
				}
				_receiver.OnMessage(new object[] { MESSAGE_TYPE.ON_SCORE, _scoreUp, _scoreDown });
			} else if (side == SIDE.DOWN)
			{
				if (_hqDown._id == unitId)
				{
					_scoreUp = 1;
					EndMatch();
				}
				_receiver.OnMessage(new object[] { MESSAGE_TYPE.ON_SCORE, _scoreUp, _scoreDown });
			}

			_receiver.OnMessage(new object[] { MESSAGE_TYPE.ON_DIE, unitId });
        }

        override public void EndMatch()
        {
            base.EndMatch();
            _receiver.OnMessage(new object[] { MESSAGE_TYPE.END_MATCH, _scoreUp, _scoreDown });
        }
    }
}
