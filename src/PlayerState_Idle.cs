/*
 * On entry, stops the player's tweens, eases the body's local y back to 0 over 0.5 s, and restarts
 * the idle animation.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerState_Idle : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        PlayerControl.Instance.StopDotween();
        PlayerControl.Instance.playerTransform.DOLocalMoveY(0, 0.5f);
        stateMachine.animator.Play(PlayerControl.IdleHash, 0, 0);
        // Update(0f) applies the Play at once, in the same frame.
        stateMachine.animator.Update(0f);
    }

    public override void Update()
    {
        base.Update();
    }
}
