/*
 * Restarts the run animation on entry. Each update reads buffered input, where -1 means none. A
 * jump takes priority over an attack, and with neither, track switching is checked.
 */
using UnityEngine;

public class PlayerState_Run : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {

        base.Enter();
        stateMachine.animator.Play(PlayerControl.RunHash, 0, 0);
        stateMachine.animator.Update(0f);
    }

    public override void Update()
    {
        base.Update();
        if (InputManager.Instance.inputTime_Jump != -1f)
        {
            // The input is reset to -1 before the state changes, so the same press is not taken
            // again on the next update.
            InputManager.Instance.inputTime_Jump = -1f;
            stateMachine.ChangeState<PlayerState_Jump>((int)StateType.Jump, false);
            return;
        }
        if (InputManager.Instance.inputTime_Attack != -1f)
        {
            InputManager.Instance.inputTime_Attack = -1f;
            stateMachine.ChangeState<PlayerState_Attack>((int)StateType.Attack, false);
            AudioManager.Instance.TriggerSFX(PlayerControl.Instance.AttackClip);
            return;
        }
        PlayerControl.Instance.TrackSwitchDetect();
    }
}
