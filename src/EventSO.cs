/*
 * A ScriptableObject asset that works as an event channel: components holding the same asset
 * subscribe to its two actions, and any holder can raise them.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "new Event", menuName = "CreateEvent/Create New Event")]
public class EventSO : ScriptableObject
{
    //事件监听
    public UnityAction InitializeMelodyEvent;
    public UnityAction ResetMelodyEvent;

    //调用事件
    public void RaiseInitializeMelodyEvent() => InitializeMelodyEvent?.Invoke();
    public void RaiseResetMelodyEvent() => ResetMelodyEvent?.Invoke();
}
