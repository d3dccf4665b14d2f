/// <summary>
/// 随歌曲时间判定的旋律物体，由 MelodyManager 按触发时间顺序逐帧调用
/// </summary>
public interface IUpdatableMelodyObject
{
    float TriggerTime { get; }

    void OnCustomUpdate(float currentTime);
}
