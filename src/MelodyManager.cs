/*
 * Keeps the melody objects and each frame hands all of them the music's current play time, which
 * is the game's clock. They are called in list order, which follows TriggerTime only after
 * SortRegistered has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 旋律物体管理类
/// </summary>
public class MelodyManager : MonoBehaviour
{
    // 实例
    public static MelodyManager Instance
    {
        get;
        private set;
    }

    // 已注册的旋律物体
    private List<IUpdatableMelodyObject> registeredObjects = new List<IUpdatableMelodyObject>();

    private void Awake()
    {
        Instance = this;
    }

    public void Register(IUpdatableMelodyObject melodyObject)
    {
        // Registering the same object twice keeps one entry, so it is never updated twice in a
        // frame.
        if (!registeredObjects.Contains(melodyObject))
        {
            registeredObjects.Add(melodyObject);
        }
    }

    public void Unregister(IUpdatableMelodyObject melodyObject)
    {
        registeredObjects.Remove(melodyObject);
    }

    /// <summary>
    /// 按触发时间排序
    /// </summary>
    public void SortRegistered()
    {
        registeredObjects.Sort((a, b) => a.TriggerTime.CompareTo(b.TriggerTime));
    }

    private void Update()
    {
        float currentTime = AudioManager.Instance.BGMAudioSource.time;
        // A copy is walked, since an object may unregister itself during the loop.
        foreach (var melodyObject in registeredObjects.ToArray())
        {
            melodyObject.OnCustomUpdate(currentTime);
        }
    }
}
