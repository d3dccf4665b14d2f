/*
 * Keeps one current state for an owner. Each state class is created on first use and that instance
 * is reused afterwards, so its fields survive between visits. A switch exits the old state before
 * entering the new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态机：每个状态类只有一个实例
/// </summary>
public class MyStateMachine
{
    public Animator animator;
    public int currentStateType = -1;

    private IStateMachineOwner owner;
    private StateBase currentState;
    private Dictionary<Type, StateBase> states = new Dictionary<Type, StateBase>();

    public MyStateMachine(IStateMachineOwner owner, Animator animator)
    {
        this.owner = owner;
        this.animator = animator;
    }

    /// <summary>
    /// 切换状态
    /// </summary>
    /// <param name="stateType"></param>
    /// <param name="reCurrentState">当前已是该状态时是否重新进入</param>
    public void ChangeState<T>(int stateType, bool reCurrentState) where T : StateBase, new()
    {
        // currentStateType starts at -1, so the first switch always runs.
        if (stateType == currentStateType && !reCurrentState)
        {
            return;
        }

        if (!states.TryGetValue(typeof(T), out StateBase state))
        {
            state = new T();
            state.Init(owner, this);
            states.Add(typeof(T), state);
        }

        currentState?.Exit();
        currentStateType = stateType;
        currentState = state;
        currentState.Enter();
    }

    /// <summary>
    /// 切换状态，状态类型取自类名 PlayerState_XXX
    /// </summary>
    public void ChangeState<T>() where T : StateBase, new()
    {
        // The number comes from the class name: PlayerState_Run gives "Run" and so StateType.Run,
        // and a class not named that way throws. This form always re-enters the state.
        ChangeState<T>((int)Enum.Parse<StateType>(typeof(T).Name.Substring("PlayerState_".Length)), true);
    }

    public void Update()
    {
        currentState?.Update();
    }
}
