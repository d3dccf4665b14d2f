/*
 * Mine that goes off when the player touches it in its own lane. Start caches components, disables
 * the collider and computes the trigger time. InitializeMelody sets the sorting layer and
 * registers the mine with MelodyManager. On contact it sets the player's isGetBloom flag, plays
 * the sound and the Trigger animation, calls Hurt, and spawns four effects. OnCustomUpdate
 * controls the collider and returns the animation to Idle. It resets only through
 * InitializeMelody.
 */
using UnityEngine;

public class TuDouDiLei : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    [Header("触发音效")]
    public AudioClip triggerClip;
    [Header("触发特效")]
    public GameObject particle1;
    public GameObject particle2;
    public GameObject particle3;
    public GameObject particle4;

    private PolygonCollider2D tudouCollider;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Set when the mine goes off. It is cleared only once the player is farther than 1 unit, so
    /// the mine cannot go off again while the player stays close.
    /// </summary>
    private bool isTrigger;
    private float triggerTime;
    public float TriggerTime => triggerTime;

    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent += this.InitializeMelody;
    }
    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= this.InitializeMelody;
        MelodyManager.Instance?.Unregister(this);

    }
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        tudouCollider = GetComponent<PolygonCollider2D>();
        // Starts disarmed, so no contact counts until OnCustomUpdate turns the collider on.
        tudouCollider.enabled = false;
        triggerTime = GameManager.Instance.TransformToTime(transform.position.x);
    }

    public void InitializeMelody()
    {
        int renderindex = (int)(transform.position.y / -0.5f);
        GetComponent<SpriteRenderer>().sortingLayerName = GameManager.renderList[renderindex];
        triggerTime = GameManager.Instance.TransformToTime(this.transform.position.x);
        MelodyManager.Instance?.Register(this);
    }

    public void OnCustomUpdate(float currentTime)
    {
        // This check sits above the Playing check, so a started Trigger animation still returns to
        // Idle in any game state.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Trigger"))
        {
            // Once the Trigger clip is 90% through, the mine snaps back to Idle at frame 0, and
            // Update(0f) applies it in the same frame.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
            {
                animator.Play("Idle", 0, 0);
                animator.Update(0f);
            }
        }
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        // The collider is enabled for one update and disabled on the next, so contact is tested on
        // alternate frames while near; once the mine has gone off it stays off until the player
        // has left its range.
        bool isPosClose = Vector2.Distance(PlayerControl.Instance.transform.position, transform.position) < 1;
        // This turns the collider on only when it is off and the mine has not gone off. The early
        // return leaves it on for the rest of this frame's physics.
        if (isPosClose && tudouCollider.isActiveAndEnabled == false && !isTrigger)
        {
            tudouCollider.enabled = true;
            return;
        }
        if (!isPosClose)
        {
            // Leaving the 1-unit range re-arms the mine.
            isTrigger = false;
        }
        tudouCollider.enabled = false;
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
            PlayerControl.Instance.isGetBloom = true;
            AudioManager.Instance.TriggerSFX(triggerClip);
            animator.Play("Trigger", 0, 0);
            animator.Update(0f);
            PlayerControl.Instance.Hurt();
            // All four effects spawn 0.2 units above the mine with their prefab rotation. They are
            // parented to the mine, so they move with it.
            Instantiate(particle1, this.transform.position + new Vector3(0, 0.2f, 0), particle1.transform.rotation, transform);
            Instantiate(particle2, this.transform.position + new Vector3(0, 0.2f, 0), particle2.transform.rotation, transform);
            Instantiate(particle3, this.transform.position + new Vector3(0, 0.2f, 0), particle3.transform.rotation, transform);
            Instantiate(particle4, this.transform.position + new Vector3(0, 0.2f, 0), particle4.transform.rotation, transform);
            // Disarmed right after going off; isTrigger keeps it off until the player leaves
            // range.
            tudouCollider.enabled = false;
            isTrigger = true;
        }
    }
}
