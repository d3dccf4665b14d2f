/// <summary>
/// 状态基类
/// </summary>
public abstract class StateBase
{
    protected IStateMachineOwner owner;
    protected MyStateMachine stateMachine;

    public virtual void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        this.owner = owner;
        this.stateMachine = stateMachine;
    }

    public virtual void Enter()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Exit()
    {
    }
}
