/// <summary>
/// 玩家状态类型（与 PlayerState_ 类名后缀一致）
/// </summary>
public enum StateType
{
    Idle,
    Run,
    Jump,
    Attack,
    Interact1,
    Interact2
}
