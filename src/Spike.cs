/*
 * Hazard that hurts the player on contact in its own lane. Its collider stays off except while the
 * player is level with it and within 1 unit. After a hit it stays off until the player leaves that
 * range. It resets only through InitializeMelody.
 */
using UnityEngine;

public class Spike : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    private PolygonCollider2D _collider;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Set by a hit and cleared once the player is out of lane or out of range, which re-arms the
    /// spike.
    /// </summary>
    private bool isTrigger;
    private float triggerTime;
    public float TriggerTime => triggerTime;

    private void Awake()
    {
        _collider = GetComponent<PolygonCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent += this.InitializeMelody;
    }
    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= this.InitializeMelody;
        MelodyManager.Instance?.Unregister(this);
    }

    public void InitializeMelody()
    {
        // Starts disarmed; OnCustomUpdate enables the collider only when the player comes close.
        _collider.enabled = false;
        int renderindex = (int)(transform.position.y / -0.5f);
        spriteRenderer.sortingLayerName = GameManager.renderList[renderindex];
        triggerTime = GameManager.Instance.TransformToTime(this.transform.position.x);
        MelodyManager.Instance?.Register(this);
    }

    public void OnCustomUpdate(float currentTime)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        // The arming check uses Approximately, while OnTriggerEnter2D compares y exactly.
        bool isYAligned = Mathf.Approximately(PlayerControl.Instance.transform.position.y, transform.position.y);
        bool isPosClose = Vector2.Distance(PlayerControl.Instance.transform.position, transform.position) < 1f;
        if (isYAligned && isPosClose)
        {
            if (!_collider.enabled && !isTrigger)
            {
                _collider.enabled = true;
            }
        }
        else if (!isYAligned || !isPosClose)
        {
            isTrigger = false;
            if (_collider.enabled)
            {
                _collider.enabled = false;
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Ignores contact from a player in another lane.
        if (PlayerControl.Instance.transform.position.y != transform.position.y)
        {
            return;
        }
        if (collision.CompareTag("Player"))
        {
            PlayerControl.Instance.Hurt();
            // Disabled after one hit and kept off until the player leaves, so a single contact
            // hurts only once.
            _collider.enabled = false;
            isTrigger = true;
        }
    }
}
