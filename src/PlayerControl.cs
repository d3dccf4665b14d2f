/*
 * Moves the player between three lanes, jumps its body child, starts attacks and handles hurts.
 * Update keeps the state machine at Run while the game is Playing and at Idle otherwise. Lane i
 * sits at y i × -0.5 and takes GameManager.renderList[i] as its sorting layer. While a lane switch
 * tweens, afterimages come from a pool that ReturnPool refills. A hurt tints the body and starts
 * CheckPointManager's replay, which restores the colour.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家控制类：变轨、跳跃、攻击与受伤
/// </summary>
public class PlayerControl : MonoBehaviour, IStateMachineOwner
{
    // 实例
    public static PlayerControl Instance
    {
        get;
        private set;
    }

    public static int IdleHash = Animator.StringToHash("Idle");
    public static int RunHash = Animator.StringToHash("Run");

    [HideInInspector]
    public MyStateMachine stateMachine;

    [Header("主体")]
    public SpriteRenderer mainBodyRenderer;
    // 跳跃的主体（子物体）
    public Transform playerTransform;

    [Header("变轨")]
    public float switchTime = 0.1f;

    [Header("残影")]
    public GameObject afterimagePrefab;
    public float afterimageInterval = 0.03f;

    [Header("跳跃")]
    public float jumpHeight = 0.8f;
    public float jumpTime = 0.6f;

    [Header("攻击音效")]
    public AudioClip AttackClip;

    [HideInInspector]
    public bool isGetBloom;

    // 当前轨道下标（y = 下标 × -0.5）
    private int currentTrack;
    private bool isSwitching;
    private float nextAfterimageTime;
    private Queue<GameObject> afterimagePool = new Queue<GameObject>();

    private void Awake()
    {
        Instance = this;

        // The division truncates: y -0.5 gives lane 1 and y -1 gives lane 2. Only 0 to 2 index
        // renderList.
        currentTrack = (int)(transform.position.y / -0.5f);
        mainBodyRenderer.sortingLayerName = GameManager.renderList[currentTrack];

        stateMachine = new MyStateMachine(this, playerTransform.GetComponent<Animator>());
        stateMachine.ChangeState<PlayerState_Idle>((int)StateType.Idle, true);
    }

    private void Update()
    {
        // 游戏进行时奔跑，其余时候待机
        bool isPlaying = GameManager.Instance.CurrentState == GameState.Playing;
        // Passing false keeps a running state from being re-entered each frame. An attack in
        // progress is left alone while Playing, but any state returns to Idle when play stops.
        if (isPlaying && stateMachine.currentStateType == (int)StateType.Idle)
        {
            stateMachine.ChangeState<PlayerState_Run>((int)StateType.Run, false);
        }
        else if (!isPlaying && stateMachine.currentStateType != (int)StateType.Idle)
        {
            stateMachine.ChangeState<PlayerState_Idle>((int)StateType.Idle, false);
        }

        stateMachine.Update();

        // 变轨时显示残影
        if (isSwitching && Time.time >= nextAfterimageTime)
        {
            nextAfterimageTime = Time.time + afterimageInterval;
            // At most one afterimage per frame, and none sooner than afterimageInterval after the
            // last; a pooled one is reused before a new one is made.
            GameObject afterimage = afterimagePool.Count > 0 ? afterimagePool.Dequeue() : Instantiate(afterimagePrefab);
            afterimage.SetActive(true);
        }
    }

    /// <summary>
    /// 攻击并按偏差播放击打音效
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="biasTime"></param>
    public void Attack(AudioClip clip, float biasTime)
    {
        // Passing true restarts the attack state on each attack, even when attacks follow one
        // another.
        stateMachine.ChangeState<PlayerState_Attack>((int)StateType.Attack, true);
        AudioManager.Instance.TriggerSFX(clip, biasTime);
    }

    /// <summary>
    /// 跳起落地后回到奔跑
    /// </summary>
    public void Jump()
    {
        // Rises 0.8 in 0.3 s easing out, falls back to 0 in 0.3 s easing in, and only then returns
        // to Run.
        playerTransform.DOLocalMoveY(jumpHeight, jumpTime / 2).SetEase(Ease.OutQuad).OnComplete(() =>
            playerTransform.DOLocalMoveY(0, jumpTime / 2).SetEase(Ease.InQuad).OnComplete(() =>
                stateMachine.ChangeState<PlayerState_Run>((int)StateType.Run, false)));
    }

    /// <summary>
    /// 检测上下变轨输入
    /// </summary>
    public void TrackSwitchDetect()
    {
        int direction = 0;
        // A value of -1 marks no pending input. Up is checked first: when both are pending, only
        // Up is used and cleared, and Down waits for the next call.
        if (InputManager.Instance.inputTime_Up != -1f)
        {
            InputManager.Instance.inputTime_Up = -1f;
            direction = -1;
        }
        else if (InputManager.Instance.inputTime_Down != -1f)
        {
            InputManager.Instance.inputTime_Down = -1f;
            direction = 1;
        }

        // Up lowers the index, toward y 0. Up on lane 0 clamps to the same lane and returns with
        // the input already spent; Down from lane 1 gives lane 2 at y -1.
        int targetTrack = Mathf.Clamp(currentTrack + direction, 0, GameManager.renderList.Count - 1);
        if (targetTrack == currentTrack)
        {
            return;
        }

        currentTrack = targetTrack;
        mainBodyRenderer.sortingLayerName = GameManager.renderList[currentTrack];
        isSwitching = true;
        nextAfterimageTime = Time.time;
        // A finished tween ends exactly on the lane's y, which obstacles compare with ==.
        transform.DOKill();
        transform.DOMoveY(currentTrack * -0.5f, switchTime).OnComplete(() => isSwitching = false);
    }

    /// <summary>
    /// 残影回收
    /// </summary>
    /// <param name="afterimage"></param>
    public void ReturnPool(GameObject afterimage)
    {
        afterimage.SetActive(false);
        afterimagePool.Enqueue(afterimage);
    }

    /// <summary>
    /// 停止玩家动画
    /// </summary>
    public void StopDotween()
    {
        // A lane switch is finished at once so the player stays on a lane; a jump just stops.
        transform.DOKill(true);
        playerTransform.DOKill();
        isSwitching = false;
    }

    /// <summary>
    /// 受伤：分数震动，受伤反应，回到上一个检查点
    /// </summary>
    public void Hurt()
    {
        // Hurts outside Playing, including any during a replay, are ignored, so a second hit
        // cannot start a second replay.
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }

        UIManager.Instance.ScoreChange(0);

        // 被地雷炸到变黑，其余受伤变红；重奏结束时恢复
        mainBodyRenderer.color = isGetBloom ? Color.black : Color.red;
        // The flag is cleared, so the next hurt is red unless the flag is set again.
        isGetBloom = false;

        CheckPointManager.Instance.Replay();
    }
}
