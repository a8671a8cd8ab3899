/*
 * Base mission with no-op hooks and a static instance that callers can replace with a subclass.
 * Init clears the shared game-over flag and stores the receiver, and EndMatch only sets that flag.
 */
namespace game
{
    public class Mission : IReceiver
    {
        private static Mission _instance = new Mission();
        /// <summary>
        /// This field is static and public, so it is shared by every mission and can be written
        /// directly as well as read through GameOver.
        /// </summary>
        public static bool _gameOver = false;
        protected IReceiver _receiver;

        public static bool GameOver
        {
            get { return _gameOver; }
        }
        public static Mission Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public virtual void Init(IReceiver receiver)
        {
            _gameOver = false;
            _receiver = receiver;
        }

        public virtual void StartByPlayer(SIDE side, int userLevel)
        {

        }

        public virtual void Update()
		{

		}

        public virtual void OnMessage(object obj) {}

        public virtual void EndMatch()
        {
            _gameOver = true;
        }
    }
}
