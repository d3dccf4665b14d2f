/*
 * Remembers the last checkpoint's map x, song time and score, and after a hurt sends the game back
 * there. SaveCheckPoint takes the song time and score at the moment of the call. Replay marks the
 * game Replaying and pauses the song, then waits replayDelay and any pause. It then restores the
 * song, map, melody objects, score and input before setting Playing again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 检查点管理类
/// </summary>
public class CheckPointManager : MonoBehaviour
{
    // 实例
    public static CheckPointManager Instance
    {
        get;
        private set;
    }

    [Header("检查点")]
    // 检查点的歌曲时间
    public float checkPointTime;
    private float checkPointX;
    private int checkPointScore;

    [Header("重奏")]
    public int replayCount;
    // 受伤后等待多久回到检查点
    public float replayDelay = 1f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 清空检查点与重奏次数
    /// </summary>
    public void ResetCheckPoint()
    {
        // A replay still waiting must not resume a game that has been left.
        StopAllCoroutines();
        // With everything at zero, a replay before any checkpoint goes back to song time 0, map x
        // 0 and score 0.
        checkPointTime = checkPointX = 0;
        checkPointScore = replayCount = 0;
    }

    /// <summary>
    /// 保存检查点（地图位置、歌曲时间、分数）
    /// </summary>
    /// <param name="mapX"></param>
    public void SaveCheckPoint(float mapX)
    {
        checkPointX = mapX;
        checkPointTime = AudioManager.Instance.BGMAudioSource.time;
        checkPointScore = UIManager.Instance.CurrentScore;
    }

    public void Replay()
    {
        StartCoroutine(ReplayCoroutine());
    }

    /// <summary>
    /// 重奏协程：回到上一个检查点
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReplayCoroutine()
    {
        GameManager.Instance.CurrentState = GameState.Replaying;
        replayCount++;
        AudioManager.Instance.BGMAudioSource.Pause();

        yield return new WaitForSeconds(replayDelay);
        // A pause taken during the replay stores Replaying and puts it back on unpause, so this
        // loop holds until then.
        while (GameManager.Instance.CurrentState == GameState.Paused)
        {
            yield return null;
        }

        AudioManager.Instance.BGMAudioSource.time = checkPointTime;
        MapControl.Instance.InitialPosition(checkPointX);
        GameManager.Instance.gameEvent.RaiseResetMelodyEvent();
        UIManager.Instance.SetScore(checkPointScore);
        InputManager.Instance.InitialInput();
        PlayerControl.Instance.mainBodyRenderer.color = Color.white;

        AudioManager.Instance.BGMAudioSource.UnPause();
        GameManager.Instance.CurrentState = GameState.Playing;
    }
}
