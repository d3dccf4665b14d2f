/*
 * On entry, hands the jump to PlayerControl.Jump. Per-frame work is only the base state's.
 */
using UnityEngine;

public class PlayerState_Jump : StateBase
{

    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {

        base.Enter();
        PlayerControl.Instance.Jump();
    }

    public override void Update()
    {
        base.Update();
    }
}
