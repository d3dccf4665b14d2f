/*
 * Runs a row of fires that the player collects one after another in rhythm. InitializeMelody
 * computes the group's start time and registers it with MelodyManager. OnCustomUpdate then checks
 * each fire in order at the start time plus the time for its index × 0.25 units. An attack input
 * within greatTime starts the run. Later fires are taken while the player stays in the lane and
 * the Interact1 animation is playing. ResetMelody restores the fires after a checkpoint rewind.
 */
using DG.Tweening;
using UnityEngine;

public class GhostFireGroup : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    [Header("触发音效")]
    public AudioClip ghostFireClip;
    [Header("触发标志")]
    public SpriteRenderer signBodyRenderer;
    [Header("鬼火集合")]
    public GameObject[] ghostFires;

    /// <summary>
    /// Index of the next fire to collect. It equals ghostFires.Length once the whole row has been
    /// taken.
    /// </summary>
    private int currentGhostFireIndex;
    private bool isTrigger;
    private float triggerTime;
    public float TriggerTime => triggerTime;
    private float indexTime;

    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent+= InitializeMelody;
        gameEvent.ResetMelodyEvent += this.ResetMelody;
    }

    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= InitializeMelody;
        gameEvent.ResetMelodyEvent -= this.ResetMelody;
        MelodyManager.Instance?.Unregister(this);
    }

    public void InitializeMelody()
    {
        isTrigger = false;
        currentGhostFireIndex = 0;
        // The group's x position gives the time of its first fire.
        triggerTime = GameManager.Instance.TransformToTime(transform.position.x);
        // The sorting layer comes from the lane depth. For example, y = -1.0 gives -1.0 / -0.5 =
        // 2, so renderList[2] is used; y = -0.75 gives 1.5, which is truncated to 1.
        int renderindex = (int)(transform.position.y / -0.5f);
        foreach (var item in ghostFires)
        {
            SpriteRenderer spriteRenderer = item.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sortingLayerName = GameManager.renderList[renderindex];
            }
        }
        signBodyRenderer.enabled = true;
        MelodyManager.Instance?.Register(this);
    }

    public void ResetMelody()
    {
        // Only groups triggered at or after the checkpoint time are re-armed. Groups collected
        // before the checkpoint stay collected.
        if(isTrigger==true&&this.triggerTime>=CheckPointManager.Instance.checkPointTime)
        {
            isTrigger = false;
            currentGhostFireIndex = 0;
        }
        // A group that stays collected keeps its fires collected; otherwise every fire's position,
        // scale and flag are restored, and its own Update switches the collider back on.
        if (isTrigger == false)
        {
            foreach (var item in ghostFires)
            {
                item.transform.localPosition = item.GetComponent<GhostFire>().orginalPosition;
                // A zero-length tween restores at once the scale that TriggerMelody shrank to 0.
                item.transform.DOScale(1, 0);
                item.GetComponent<GhostFire>().isTrigger = false;
            }
        }
        signBodyRenderer.enabled = true;
    }

    public void OnCustomUpdate(float currentTime)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        // Stops once every fire has been taken.
        if (currentGhostFireIndex > ghostFires.Length-1)
        {
            return;
        }
      
        if (isTrigger == true)
        {
            // The lane test compares y with exact float equality.
            if (PlayerControl.Instance.transform.position.y == transform.position.y)
            {
                // Fire n is due n × 0.25 units after the first. For example, index 2 is due at
                // triggerTime + TransformToTime(0.5).
                indexTime = triggerTime + GameManager.Instance.TransformToTime(currentGhostFireIndex * 0.25f);
                if (currentTime >= indexTime)
                {
                    if (PlayerControl.Instance.stateMachine.animator.GetCurrentAnimatorStateInfo(0).IsName("Interact1"))
                    {
                        TriggerMelody();
                    }
                }
            }
        }
        else
        {
            if (PlayerControl.Instance.transform.position.y == transform.position.y)
            {
                indexTime = triggerTime + GameManager.Instance.TransformToTime(currentGhostFireIndex * 0.25f);
                // Only an attack press within greatTime of the first fire's time starts the chain.
                if (Mathf.Abs(InputManager.Instance.inputTime_Attack - indexTime) <= GameManager.greatTime)
                {
                    TriggerMelody();
                }
            }
        }
    }

    public void TriggerMelody()
    {
        isTrigger = true;
        // ChangeState is skipped if the player is already in Interact1, so the interact animation
        // is not restarted for each fire.
        if (PlayerControl.Instance.stateMachine.currentStateType != (int)StateType.Interact1)
        {
            PlayerControl.Instance.stateMachine.ChangeState<PlayerState_Interact1>((int)StateType.Interact1, false);
        }
        AudioManager.Instance.TriggerSFX(ghostFireClip);
        UIManager.Instance.ScoreChange(100);
        // Disables the collider and marks the current fire as taken before it flies toward a point
        // just up and right of the player while shrinking to nothing over 0.5 s.
        ghostFires[currentGhostFireIndex].GetComponent<CapsuleCollider2D>().enabled = false;
        ghostFires[currentGhostFireIndex].GetComponent<GhostFire>().isTrigger = true;
        ghostFires[currentGhostFireIndex].transform.DOMove(PlayerControl.Instance.transform.position+new Vector3(0.235f,0.215f,0), 0.5f).SetEase(Ease.OutQuad);
        ghostFires[currentGhostFireIndex].transform.DOScale(0, 0.5f).SetEase(Ease.InQuad);
        // Moves on to the next fire, which is due 0.25 units later.
        currentGhostFireIndex++;
    }
}
