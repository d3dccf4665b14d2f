/*
 * A decoration that drifts right at 1 unit per second while the game is playing and the map's x is
 * below -90. The reset event puts it back at the local position recorded when initialization was
 * raised.
 */
using UnityEngine;

public class MoveDecoration : MonoBehaviour
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    
    private Vector3 originPosition;

    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent += InitializeMelody;
        gameEvent.ResetMelodyEvent += ResetMelody;
    }

    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= InitializeMelody;
        gameEvent.ResetMelodyEvent -= ResetMelody;
    }
    
    public void InitializeMelody()
    {
        originPosition = transform.localPosition;
    }

    public void ResetMelody()
    {
        // If reset is raised before initialization, originPosition still holds its default of
        // zero.
        transform.localPosition = originPosition;
    }
    
    private void Update()
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        
        // -90 is the map position after which the drift starts.
        if (MapControl.Instance.transform.position.x < -90)
        {
            transform.localPosition += new Vector3(1f * Time.deltaTime, 0, 0);
        }
    }
}
