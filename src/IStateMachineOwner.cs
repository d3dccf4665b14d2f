/// <summary>
/// 状态机的持有者
/// </summary>
public interface IStateMachineOwner
{
}
