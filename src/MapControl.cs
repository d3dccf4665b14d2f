/*
 * Moves the map along x toward a target set by the background music's playback time times
 * moveSpeed. It eases toward that target faster as the gap widens and snaps to it inside deadZone.
 * While canMove is false, the map stays put.
 */
using UnityEngine;

public class MapControl : MonoBehaviour
{
    //属性
    public static MapControl Instance { get; private set; }
    
    [Header("平滑控制")] 
    [SerializeField] private float minSmoothFactor = 10f;
    [SerializeField] private float maxSmoothFactor = 20f;
    [SerializeField] private float maxDistance = 0.05f;
    [SerializeField] private float deadZone = 0.01f;
    private float smoothFactor;

    [HideInInspector]
    public bool canMove;

    private Transform _transform;

    //工具函数
    private float baseX => AudioManager.Instance.BGMAudioSource.time * GameManager.Instance.moveSpeed;

    private void Awake()
    {
        Instance = this;

        _transform = transform;

        canMove = true;
    }
    
    //移动
    private void Update()
    {
        if (!canMove)
        {
            return;
        }

        float currentX = _transform.position.x;
        float distance = Mathf.Abs(currentX - baseX);
        if (distance > deadZone)
        {
            // Example: a gap of 0.025 against a maxDistance of 0.05 gives t 0.5 and a factor of
            // 15; any gap of 0.05 or more uses 20.
            float t = Mathf.Clamp01(distance / maxDistance);
            smoothFactor = Mathf.Lerp(minSmoothFactor, maxSmoothFactor, t);

            float newX = Mathf.Lerp(currentX, baseX, Time.deltaTime * smoothFactor);
            // Every write forces y and z to 0.
            _transform.position = new Vector3(newX, 0, 0);
        }
        else
        {
            _transform.position = new Vector3(baseX, 0, 0);
        }
    }

    public void InitialPosition(float targetPosition)
    {
        _transform.position = new Vector3(targetPosition, 0f, 0f);
    }
}
