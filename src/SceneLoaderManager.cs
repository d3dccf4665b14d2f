/*
 * Reloads the level scene additively. It stops all tweens, unloads unused assets, unloads the
 * loaded copy of the level, and loads it again. Once the new copy is loaded it becomes the active
 * scene. It then raises the melody initialization event, sorts MelodyManager's registrations, runs
 * the caller's callback and, if asked, fades the black mask out.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载管理类
/// </summary>
public class SceneLoaderManager : MonoBehaviour
{
    // 当前场景关卡名
    string currentLevelName = "Level_01";

    // 实例
    public static SceneLoaderManager Instance
    {
        get; private set;
    }

    private void Awake()
    {
        Instance = this;
    }

    public void ReloadLevel(Action onComplete, bool fadeBlack = true)
    {
        StartCoroutine(ReloadSceneCoroutine(onComplete, fadeBlack));
    }

    /// <summary>
    /// 加载场景协程
    /// </summary>
    /// <param name="fadeBlack"></param>
    /// <returns></returns>
    IEnumerator ReloadSceneCoroutine(Action onComplete, bool fadeBlack)
    {
        // Every tween in the game is stopped and cleared here, including tweens on objects outside
        // the level.
        DOTween.KillAll();
        DOTween.Clear();

        // 彻底清理资源（防止重祷累积）
        yield return Resources.UnloadUnusedAssets();
        yield return null; // 等待一帧

        // 卸载当前场景
        Scene currentScene = SceneManager.GetSceneByName(currentLevelName);
        // If the level is not loaded, the unload is skipped and a fresh copy is simply loaded.
        if (currentScene.IsValid() && currentScene.isLoaded)
        {
            var unloadOp = SceneManager.UnloadSceneAsync(currentScene);
            if (unloadOp != null)
                yield return unloadOp;
        }

        // 重载同一场景（叠加加载）
        AsyncOperation loadOp = SceneManager.LoadSceneAsync(currentLevelName, LoadSceneMode.Additive);
        if (loadOp != null)
        {
            loadOp.allowSceneActivation = true;
            yield return loadOp;
        }
        else
        {
            Debug.LogError($"加载场景 {currentLevelName} 失败。");
            yield break;
        }

        // 等待场景完全加载并激活
        Scene newScene = SceneManager.GetSceneByName(currentLevelName);
        while (!newScene.isLoaded)
        {
            yield return null;
            newScene = SceneManager.GetSceneByName(currentLevelName);
        }
        // SetActiveScene needs a loaded scene, hence the polling above. The melody event is raised
        // and the registrations sorted before the callback runs, so the callback sees a prepared
        // level.
        SceneManager.SetActiveScene(newScene);

        // 注入旋律信息
        GameManager.Instance.gameEvent.RaiseInitializeMelodyEvent();
        
        // 排序
        MelodyManager.Instance.SortRegistered();

        // 执行传入的回调函数
        onComplete?.Invoke();

        // 黑幕渐隐
        if (fadeBlack)
            UIManager.Instance.BlackMask.DOFade(0, 1).OnComplete(() => UIManager.Instance.BlackMask.gameObject.SetActive(false));
    }
}
