/// <summary>
/// 从头播放一段动画，播完回到奔跑的状态（攻击、交互）
/// </summary>
public abstract class PlayerState_PlayOnce : StateBase
{
    protected abstract string AnimationName { get; }

    public override void Enter()
    {
        base.Enter();
        stateMachine.animator.Play(AnimationName, 0, 0);
    }

    public override void Update()
    {
        base.Update();
        if (stateMachine.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            stateMachine.ChangeState<PlayerState_Run>((int)StateType.Run, false);
        }
    }
}
