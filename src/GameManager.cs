using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏流程管理类
/// </summary>
public class GameManager : MonoBehaviour
{
    // 实例
    public static GameManager Instance
    {
        get;
        private set;
    }

    [Header("游戏事件")]
    public EventSO gameEvent;

    [Header("自动模式")]
    public bool isAutoMode;
    // 测试起始时间（秒）
    public float testStartTime;

    [Header("地图移动速度")]
    // Negative: the map scrolls left, so an object placed at x reaches the player at x = 0.
    public float moveSpeed = -2f;

    // 判定窗口（秒）
    // At 2 units a second an unhit enemy reaches the hurt zone (x -0.25) 0.125 s after its beat,
    // after the great window has closed.
    public static float greatTime = 0.1f;
    public static float perfectTime = 0.05f;

    // 各轨道渲染层级，轨道 y 依次为 0、-0.5、-1
    public static List<string> renderList = new List<string> { "Track_Up", "Track_Middle", "Track_Down" };

    public GameState CurrentState { get; set; }
    private GameState stateBeforePause;

    private void Awake()
    {
        Instance = this;
        CurrentState = GameState.MainMenu;
    }

    private void Update()
    {
        // 歌曲结束即结算
        if (CurrentState == GameState.Playing && !AudioManager.Instance.BGMAudioSource.isPlaying)
        {
            CurrentState = GameState.Ended;
            UIManager.Instance.GameEnd();
        }
    }

    /// <summary>
    /// 地图移动距离对应的时间
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    public float TransformToTime(float x)
    {
        return x / Mathf.Abs(moveSpeed);
    }

    /// <summary>
    /// 开始游戏：重载关卡后从 testStartTime 播放
    /// </summary>
    public void StartGame()
    {
        // 重载期间不处于 Playing，歌曲停止不会被当作结束
        CurrentState = GameState.MainMenu;
        AudioManager.Instance.BGMAudioSource.Stop();
        CheckPointManager.Instance.ResetCheckPoint();
        // The level reloads behind a black mask, which fades out once it is loaded.
        UIManager.Instance.BlackMask.gameObject.SetActive(true);
        UIManager.Instance.BlackMask.DOFade(1, 0);

        SceneLoaderManager.Instance.ReloadLevel(() =>
        {
            // 重载时所有动画已被清除，重建分数动画
            UIManager.Instance.InitialScoreAnimation();
            InputManager.Instance.InitialInput();

            AudioManager.Instance.BGMAudioSource.time = testStartTime;
            AudioManager.Instance.BGMAudioSource.Play();
            MapControl.Instance.InitialPosition(testStartTime * moveSpeed);
            BackgroundControl.Instance.SetBackgroundState(1);
            CurrentState = GameState.Playing;
        });
    }

    public void PauseGame()
    {
        stateBeforePause = CurrentState;
        CurrentState = GameState.Paused;
        AudioManager.Instance.BGMAudioSource.Pause();
        MapControl.Instance.canMove = false;
        BackgroundControl.Instance.SetBackgroundState(0);
    }

    public void UnPauseGame()
    {
        CurrentState = stateBeforePause;
        // A replay under way starts the song again itself when it is done.
        if (CurrentState == GameState.Playing)
        {
            AudioManager.Instance.BGMAudioSource.UnPause();
        }
        MapControl.Instance.canMove = true;
        BackgroundControl.Instance.SetBackgroundState(1);
    }

    public void BackToMainMenu()
    {
        CurrentState = GameState.MainMenu;
        AudioManager.Instance.BGMAudioSource.Stop();
        CheckPointManager.Instance.ResetCheckPoint();
        SceneLoaderManager.Instance.ReloadLevel(() => UIManager.Instance.ShowPanels(UIManager.Instance.StartPanel), false);
    }

    public void ReStartGame()
    {
        UIManager.Instance.ShowPanels(UIManager.Instance.GamingPanel, UIManager.Instance.PlayPanel);
        StartGame();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// 保存检查点（地图位置）
    /// </summary>
    /// <param name="position"></param>
    public void SaveCheckPoint(Vector3 position)
    {
        CheckPointManager.Instance.SaveCheckPoint(position.x);
    }
}
