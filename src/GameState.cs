/// <summary>
/// 游戏状态
/// </summary>
public enum GameState
{
    MainMenu,
    Playing,
    Paused,
    // 受伤后回到检查点的过程
    Replaying,
    Ended
}
