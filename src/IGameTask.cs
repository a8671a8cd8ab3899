/// <summary>
/// Work handed to GameManager.PostGameTask, which runs it on the game's own update.
/// </summary>
public interface IGameTask
{
    void Do();
}
