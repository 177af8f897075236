/// <summary>
/// Holds the one GameState of the whole run, across scenes.
/// </summary>
public class GameApp
{
    private static GameApp m_instance;

    private GameState m_gameState = new GameState();

    public static GameApp GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameApp();
        }
        return m_instance;
    }

    public void Init()
    {
        m_gameState.Init();
    }

    public GameState GetGameState()
    {
        return m_gameState;
    }
}
