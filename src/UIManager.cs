/*
 * Controls which panels are visible, the score readout, the settings screen and the on-screen
 * control buttons. ShowPanels hides every panel in allPanels and shows only the ones passed in.
 * The menu and game button handlers call it before notifying GameManager and AudioManager. The
 * score has an actual value, changed by ScoreChange or SetScore, and a displayed value that Update
 * moves toward it each frame; a reusable tween flashes the text on a zero or negative change.
 * Settings edits stay in the sliders and a temporary window index until saved, and the control
 * buttons forward presses to InputManager.SetButtonState.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening; 
using System.Collections.Generic;

/// <summary>
/// 管理整个游戏界面类
/// </summary>
public class UIManager : MonoBehaviour
{
    // 实例
    public static UIManager Instance
    {
        get;
        private set;
    }

    // 界面音效
    [Header("UI音效")]
    public AudioClip StartGameButtonClip;
    public AudioClip NormalButtonClip;
    public AudioClip SwitchButtonClip;

    [Header("开始面板")]
    // 开始界面
    public GameObject StartPanel;

    [Header("设置面板")]
    // 设置界面
    public GameObject SettingPanel;
    // BGM/SFX 音量设置
    public Slider BGMSlider;
    /// <summary>
    /// These hold the saved volumes; the sliders are reset to them whenever settings open, so
    /// leaving without saving discards slider changes.
    /// </summary>
    float BGMVolume;
    public Slider SFXSlider;
    float SFXVolume;
    // 游戏窗口调节界面
    public GameObject ScreenAdjustPanel;
    // 窗口模式选项（全屏）/（窗口模式 1920x1080）/（窗口模式 1600x900）/（窗口模式 1280x720）
    private List<string> windowSettingList = new List<string> { "全屏", "1920x1080", "1600x900", "1280x720"};
    // 窗口模式显示文本
    public Text windowSizeText;
    // 窗口模式下标变量
    int windowSizeIndex;
    /// <summary>
    /// Choice shown while settings are open; windowSizeIndex is the one applied, and it changes
    /// only on save.
    /// </summary>
    int windowSizeIndex_Temp;

    [Header("操控面板")]
    // 按键界面
    public GameObject PlayPanel;

    [Header("界面面板")]
    // 游戏界面
    public GameObject GamingPanel;
    // 分数显示文本（持续效果）
    public Text ScoreText;
    int displayScore;
    /// <summary>
    /// The true score; displayScore trails it and is the number shown in ScoreText.
    /// </summary>
    int actualScore;
    /// <summary>
    /// Maximum step of the displayed score per second.
    /// </summary>
    float scoreSpeed = 200f;
    /// <summary>
    /// Built once with auto-kill off so Restart can replay the same flash on every penalty.
    /// </summary>
    Sequence scoreSequence;
    public int CurrentScore => actualScore;

    // 暂停界面
    [Header("暂停面板")]
    public GameObject PausePanel;

    // 结算界面
    [Header("结束面板")]
    public GameObject EndPanel;
    // 最终分数显示文本
    public Text FinalScoreText;
    // 重奏次数
    public Text ResetCountText;

    // 渐入渐出黑幕
    [Header("黑屏遮罩")]
    public Image BlackMask;

    // 游戏所有界面集合
    List<GameObject> allPanels;

    private void Awake()
    {
        // 实例
        Instance = this;

        // 储存面板
        allPanels = new List<GameObject> { StartPanel, SettingPanel, GamingPanel, PausePanel, PlayPanel, EndPanel } ;

        // 默认开始界面
        ShowPanels(StartPanel);

        // 默认黑幕渐显
        BlackMask.gameObject.SetActive(true);
        BlackMask.DOFade(1, 0);
        // The mask is made opaque immediately, then fades out over one second and is deactivated
        // when the fade completes.
        BlackMask.DOFade(0, 1).OnComplete(() => BlackMask.gameObject.SetActive(false));

        // 默认声音
        BGMVolume = SFXVolume = 1;
        BGMSlider.value = BGMVolume;
        SFXSlider.value = SFXVolume;

        // 默认窗口大小
        windowSizeIndex = windowSizeIndex_Temp = 0;

        // 默认分数
        actualScore = displayScore = 0;
        ScoreText.text = actualScore.ToString();
        InitialScoreAnimation();
    }

    // 每帧刷新分数文本
    private void Update()
    {
        ScoreUpdate();
    }

    /// <summary>
    /// 切换面板（多可显非自定义下标固定）
    /// </summary>
    /// <param name="panelsToShow"></param>
    public void ShowPanels(params GameObject[] panelsToShow)
    {
        // Every panel is hidden first, so calling with no arguments leaves none visible. BlackMask
        // is not in the list and is unaffected.
        foreach (GameObject panel in allPanels)
        {
            panel.SetActive(false);
        }

        foreach (GameObject panel in panelsToShow)
        {
            panel.SetActive(true); 
        }
    }

    #region 按键事件
    public void OnButtonUpDown()
    {
        InputManager.SetButtonState("Up", true);
    }

    public void OnButtonUpUp()
    {
        InputManager.SetButtonState("Up", false);
    }

    public void OnButtonDownDown()
    {
        InputManager.SetButtonState("Down", true);
    }

    public void OnButtonDownUp()
    {
        InputManager.SetButtonState("Down", false);
    }

    public void OnButtonAttackDown()
    {
        InputManager.SetButtonState("Attack", true);
    }

    public void OnButtonAttackUp()
    {
        InputManager.SetButtonState("Attack", false);
    }

    public void OnButtonJumpDown()
    {
        InputManager.SetButtonState("Jump", true);
    }

    public void OnButtonJumpUp()
    {
        InputManager.SetButtonState("Jump", false);
    }
    #endregion 按键事件

    #region 分数看板
    /// <summary>
    /// 分数变化
    /// </summary>
    /// <param name="delta"></param>
    public void ScoreChange(int delta)
    {
        actualScore += delta;
        // 最低 0
        if (actualScore < 0)
        {
            // Clamped at zero: a score of 30 with a delta of -50 ends at 0.
            actualScore = 0;
        }

        //  惩罚震动
        if (delta <= 0)
        {
            // Restart replays the flash from the beginning even if it is still running.
            scoreSequence.Restart();
        }
    }

    /// <summary>
    /// 直接设置分数（不走持续更新）
    /// </summary>
    /// <param name="newScore"></param>
    public void SetScore(int newScore)
    {
        actualScore = Mathf.Max(0, newScore);  // 确保分数不低于0
        // The displayed value jumps straight to the new score, with no counting animation.
        displayScore = actualScore;           // 瞬时更新，没有走持续更新
        ScoreText.text = displayScore.ToString();
    }

    /// <summary>
    /// 分数动画
    /// </summary>
    public void InitialScoreAnimation()
    {
        scoreSequence = DOTween.Sequence().SetAutoKill(false);

        scoreSequence.Append(ScoreText.DOColor(Color.red,0));
        // The text is set red instantly, then scales to 1.5 while fading back to white over 0.2 s.
        scoreSequence.Append(ScoreText.rectTransform.DOScale(1.5f, 0.2f).SetEase(Ease.OutBack)).Join(ScoreText.DOColor(Color.white, 0.2f));
        scoreSequence.Append(ScoreText.rectTransform.DOScale(1f, 0.2f).SetEase(Ease.OutQuad));
    }

    /// <summary>
    /// 实际分数变化推动显示更新（持续过程点击）
    /// </summary>
    public void ScoreUpdate()
    {
        if (Mathf.Abs(displayScore - actualScore) > 0.1f)
        {
            // At 60 fps the step is max(1, 200/60) ≈ 3.33. Rising from 0 the next value is 3.33,
            // which the cast truncates to 3, while falling from 100 gives 96.67, truncated to 96.
            displayScore = (int)Mathf.MoveTowards(displayScore, actualScore, Mathf.Max(1f, scoreSpeed * Time.deltaTime));
            ScoreText.text = displayScore.ToString();
        }
        else
        {
            displayScore = actualScore; // 最终同步
            ScoreText.text = displayScore.ToString();
        }
    }
    #endregion 分数看板

    #region 窗口模式调节
    /// <summary>
    /// 更新窗口播放大小
    /// </summary>
    /// <param name="SizeIndex"></param>
    public void UpdateWindowSize(int SizeIndex)
    {
        CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
        switch (SizeIndex)
        {
            default:
                break;
            case 0:
                // 查找支持的最大分辨率
                Resolution maxResolution = Screen.resolutions[0];
                foreach (var res in Screen.resolutions)
                {
                    // Keeps the widest resolution, with ties broken by the greater height.
                    if (res.width > maxResolution.width || (res.width == maxResolution.width && res.height > maxResolution.height))
                    {
                        maxResolution = res;
                    }
                }
                Screen.SetResolution(maxResolution.width, maxResolution.height, FullScreenMode.ExclusiveFullScreen);
                // The scale follows the width: 2560 wide gives 2560 / 1920 × 4 ≈ 5.33, and 1920
                // wide gives 4, the same as case 1.
                canvasScaler.scaleFactor = maxResolution.width / 1920f * 4f;
                break;
            case 1:
                Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
                canvasScaler.scaleFactor = 4;
                break;
            case 2:
                Screen.SetResolution(1600, 900, FullScreenMode.Windowed);
                canvasScaler.scaleFactor = 3;
                break;
            case 3:
                Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
                // This case uses the same scale factor, 3, as the 1600x900 case.
                canvasScaler.scaleFactor = 3;
                break;
        }
    }
    #endregion 窗口模式调节

    #region 主界面按钮触发事件
    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGameButton()
    {
        ShowPanels(GamingPanel, PlayPanel);
        // GamingPanel 初始化
        actualScore = displayScore = 0;
        // The score is reset before GameManager.StartGame runs.
        ScoreText.text = actualScore.ToString();

        AudioManager.Instance.TriggerSFX(StartGameButtonClip);
        GameManager.Instance.StartGame();
    }

    /// <summary>
    /// 设置
    /// </summary>
    public void SettingButton()
    {
        ShowPanels(SettingPanel);
        // SettingPanel 初始化
        BGMSlider.value = BGMVolume;    
        SFXSlider.value = SFXVolume;
        // The arrows start from the saved choice; saving copies the choice back and applies it.
        windowSizeIndex_Temp = windowSizeIndex;
        windowSizeText.text = windowSettingList[windowSizeIndex];

        AudioManager.Instance.TriggerSFX(NormalButtonClip);
    }

    // 游戏窗口调节按钮
    // 调节窗口播放视图按钮（左）
    public void AdjustWindowSizeButton_Left()
    {
        // Adding Count keeps the result non-negative, so stepping left from 0 gives (0 - 1 + 4) %
        // 4 = 3, full screen wrapping to 1280x720.
        windowSizeIndex_Temp = (windowSizeIndex_Temp - 1 + windowSettingList.Count) % windowSettingList.Count;
        windowSizeText.text = windowSettingList[windowSizeIndex_Temp];

        AudioManager.Instance.TriggerSFX(SwitchButtonClip);
    }
    // 调节窗口播放视图按钮（右）
    public void AdjustWindowSizeButton_Right()
    {
        // Stepping right from 3 wraps back to 0.
        windowSizeIndex_Temp = (windowSizeIndex_Temp + 1) % windowSettingList.Count;
        windowSizeText.text = windowSettingList[windowSizeIndex_Temp];

        AudioManager.Instance.TriggerSFX(SwitchButtonClip);
    }

    /// <summary>
    /// 保存设置
    /// </summary>
    public void SaveSettingButton()
    {
        BGMVolume = BGMSlider.value;
        SFXVolume = SFXSlider.value;
        AudioManager.Instance.AdjustBGMVolume(BGMVolume);
        AudioManager.Instance.AdjustSFXVolume(SFXVolume);
        // The window choice is copied back and applied only here; sliders and arrows alone change
        // nothing.
        windowSizeIndex = windowSizeIndex_Temp;
        UpdateWindowSize(windowSizeIndex);
        ReturnButton();
    }

    /// <summary>
    /// 回到初始界面
    /// </summary>
    public void ReturnButton()
    {
        ShowPanels(StartPanel);

        AudioManager.Instance.TriggerSFX(NormalButtonClip);
    }
    #endregion 主界面按钮触发事件

    #region 游戏界面按钮触发事件
    /// <summary>
    /// 暂停游戏
    /// </summary>
    public void PauseGameButton()
    {
        // Only the pause panel stays visible, so the game and control panels are hidden while
        // paused.
        ShowPanels(PausePanel);

        AudioManager.Instance.TriggerSFX(NormalButtonClip);
        GameManager.Instance.PauseGame();
    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    public void UnPauseGameButton()
    {
        ShowPanels(GamingPanel, PlayPanel);

        AudioManager.Instance.TriggerSFX(StartGameButtonClip);
        GameManager.Instance.UnPauseGame();
    }

    /// <summary>
    /// 返回主界面
    /// </summary>
    public void BackToMainMenuButton()
    {
        // All panels are hidden and the score cleared before GameManager takes over.
        ShowPanels();
        // 分数归零
        actualScore = displayScore = 0;
        ScoreText.text = actualScore.ToString();

        AudioManager.Instance.TriggerSFX(NormalButtonClip);
        GameManager.Instance.BackToMainMenu();
    }

    /// <summary>
    /// 重新游戏
    /// </summary>
    public void ReStartButton()
    {
        ShowPanels();
        // 分数归零
        actualScore = displayScore = 0;
        ScoreText.text = actualScore.ToString();

        AudioManager.Instance.TriggerSFX(NormalButtonClip);
        GameManager.Instance.ReStartGame();
    }
    #endregion 游戏界面按钮触发事件

    #region 结束界面按钮触发事件
    /// <summary>
    /// 游戏结束
    /// </summary>
    public void GameEnd()
    {
        ShowPanels(EndPanel);

        // 显示得分
        FinalScoreText.text = "得分:" + actualScore.ToString();
        // The count comes from CheckPointManager's replayCount.
        ResetCountText.text = "重奏次数:" + CheckPointManager.Instance.replayCount;
    }
    #endregion 结束界面按钮触发事件

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        GameManager.Instance.QuitGame();
    }
}
