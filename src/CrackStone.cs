/*
 * A breakable lane obstacle driven by melody timing. When the EventSO raises initialization, it
 * stores its start position, turns its x into a hit time, takes a sorting layer from its lane y
 * and registers with MelodyManager, which then calls OnCustomUpdate with the current time. An
 * attack timed within greatTime while the player shares its lane breaks it and adds 100 points. If
 * it is not hit, it hurts the player when it reaches a narrow x window. ResetMelody restores only
 * the stones resolved at or after the checkpoint time.
 */
using DG.Tweening;
using UnityEngine;

public class CrackStone : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    
    [Header("触发音效")]
    public AudioClip TriggerClip;
    
    [Header("子物体组件")]
    public SpriteRenderer mainBodyRenderer;
    public Animator mainAnimator;
    
    /// <summary>
    /// Set once the stone is resolved by a hit, a hurt or a pass in another lane; it blocks further
    /// checks until ResetMelody clears it.
    /// </summary>
    private bool isTrigger;
    
    private float triggerTime;
    public float TriggerTime => triggerTime;
    
    private float biasTime;

    private Vector3 originPosition;
    
    //订阅
    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent += InitializeMelody;
        gameEvent.ResetMelodyEvent += ResetMelody;
    }

    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= InitializeMelody;
        gameEvent.ResetMelodyEvent -= ResetMelody;

        MelodyManager.Instance?.Unregister(this);
    }
    
    //激活事件
    public void InitializeMelody()
    {
        isTrigger = false;

        originPosition = transform.localPosition;
        
        mainAnimator.Play("Idle", 0, 0f); 
        
        triggerTime = GameManager.Instance.TransformToTime(transform.position.x);
        
        //计数对应位置
        int index = (int)(transform.position.y / -0.5f);
        mainBodyRenderer.sortingLayerName = GameManager.renderList[index];
        
        MelodyManager.Instance?.Register(this);
    }

    public void ResetMelody()
    {
        // Stones resolved before the checkpoint stay broken, and only the later ones fade back in
        // and slide back to their start x.
        if (isTrigger && triggerTime >= CheckPointManager.Instance.checkPointTime)
        {
            mainBodyRenderer.DOFade(1f, 0.2f);  
            transform.DOLocalMoveX(originPosition.x, 0.2f);

            mainAnimator.Play("Idle", 0, 0f);
            
            isTrigger = false;
        }
    }   

    //触发条件
    public void OnCustomUpdate(float currentTime)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        
        //动画播完暂停
        if (mainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9)
        {
            mainAnimator.speed = 0f;
        }
        
        if (isTrigger)
        {
            return;
        }

        // Exact float equality, so the player must stand on precisely this lane's y.
        if (PlayerControl.Instance.transform.position.y == transform.position.y)
        {
            // Example: with a greatTime of 0.1 and a triggerTime of 5.0, an attack at 5.08 gives
            // 0.08 and breaks the stone; a consumed input of -1 lies far from any positive
            // triggerTime.
            if (Mathf.Abs(InputManager.Instance.inputTime_Attack - triggerTime) <= GameManager.greatTime)
            {
                TriggerMelody();
            }
            else if (transform.position.x < -0.25f && transform.position.x > -0.35f)
            {
                isTrigger = true;
                PlayerControl.Instance.Hurt();
            }
        }
        else
        {
            // In another lane, the stone is resolved once the time passes triggerTime by more than
            // greatTime, so moving into its lane later cannot hit it.
            if (currentTime - triggerTime > GameManager.greatTime)
            {
                isTrigger = true;
            }
        }
    }
    
    //触发旋律
    private void TriggerMelody()
    {
        isTrigger = true;

        biasTime = InputManager.Instance.inputTime_Attack - triggerTime;
        
        //触发后执行
        PlayerControl.Instance.stateMachine.ChangeState<PlayerState_Interact2>();
        
        AudioManager.Instance.TriggerSFX(TriggerClip, biasTime);
        // Consumes the attack so that one press cannot break a second object.
        InputManager.Instance.inputTime_Attack = -1f;
        
        UIManager.Instance.ScoreChange(100);
        
        //消除和地中石
        mainAnimator.speed = 1f;
        mainAnimator.Play("Break", 0, 0f);
        // Evaluates the animator now, so Break's first frame shows this frame instead of the next.
        mainAnimator.Update(0f);
        
        Sequence sequence = DOTween.Sequence();
        
        sequence.Join(mainBodyRenderer.DOFade(0f, 0.5f)).SetEase(Ease.InQuad);
        
        sequence.Play();
    }
}
