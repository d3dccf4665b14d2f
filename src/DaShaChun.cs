/*
 * A hittable lane enemy with the same initialization, lane, miss and hurt flow as the stone. A hit
 * is graded against perfectTime: a Perfect marker and 100 points, or a Great marker and 80 points.
 * A hit also plays Trigger, passes the clip and timing offset to PlayerControl.Attack, spawns hit
 * effects, and after a 0.03 s delay knocks the enemy 1 unit right while its body and shadow fade.
 * ResetMelody reverses the fade and the move for enemies resolved at or after the checkpoint time.
 */
using DG.Tweening;
using UnityEngine;

public class DaShaChun : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    
    [Header("触发音效")]
    public AudioClip TriggerClip;
    
    [Header("子物体组件")]
    public SpriteRenderer mainBodyRenderer;
    public SpriteRenderer shadowRenderer;
    public Animator mainBodyAnimator;

    [Header("Perfect预制体")]
    public GameObject PerfectPrefab;
    [Header("Great预制体")]
    public GameObject GreatPrefab;
    
    [Header("触发特效")]
    public GameObject HitFXPrefab;
    public GameObject HitParticle;
    
    private bool isTrigger;
    
    private float triggerTime;
    public float TriggerTime => triggerTime;
    
    /// <summary>
    /// Signed offset of the attack from triggerTime; a negative value means the press was early.
    /// </summary>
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
        
        mainBodyAnimator.Play("Idle", 0, 0f); 
        
        triggerTime = GameManager.Instance.TransformToTime(transform.position.x);
        
        //计数对应位置
        int index = (int)(transform.position.y / -0.5f); 
        mainBodyRenderer.sortingLayerName = GameManager.renderList[index];
        
        MelodyManager.Instance?.Register(this);
    }

    public void ResetMelody()
    {
        // Slides back to the stored local x, which undoes the relative 1-unit knockback from
        // TriggerMelody.
        if (isTrigger && triggerTime >= CheckPointManager.Instance.checkPointTime)
        {
            mainBodyRenderer.DOFade(1f, 0.2f);
            shadowRenderer.DOFade(1f, 0.2f);
            transform.DOLocalMoveX(originPosition.x, 0.2f);

            isTrigger = false;
            
            mainBodyAnimator.Play("Idle", 0, 0f);
        }
    }   

    //触发条件
    public void OnCustomUpdate(float currentTime)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        
        if (isTrigger)
        {
            return;
        }

        if (PlayerControl.Instance.transform.position.y == transform.position.y)
        {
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
            // In another lane, the enemy is resolved once it is more than greatTime past its time.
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
        
        mainBodyAnimator.Play("Trigger", 0, 0f);
        
        PlayerControl.Instance.Attack(TriggerClip, biasTime);
        
        // Consumes the attack so that the same press cannot hit another object.
        InputManager.Instance.inputTime_Attack = -1f;
        
        // Parented to the player so the hit effect moves with them; the spawned copy, not the
        // prefab asset, takes this lane's sorting layer.
        Instantiate(HitFXPrefab, transform.position + new Vector3(0.3f, 0.25f, 0f), Quaternion.identity, PlayerControl.Instance.transform)
            .GetComponent<SpriteRenderer>().sortingLayerName = mainBodyRenderer.sortingLayerName;
        // The particle keeps the prefab's own rotation and has no parent, so it stays where it was
        // spawned.
        Instantiate(HitParticle, transform.position + new Vector3(0.3f, 0.25f, 0f), HitParticle.transform.rotation);

        // Example: with a perfectTime of 0.05, a biasTime of -0.03 gives Perfect and 100 points,
        // while 0.08 (already within greatTime) gives Great and 80 points.
        if (Mathf.Abs(biasTime) <= GameManager.perfectTime)
        {
            Instantiate(PerfectPrefab, transform.position + new Vector3(0.3f, 0.3f, 0f), Quaternion.identity);
            
            UIManager.Instance.ScoreChange(100);
        }
        else
        {
            Instantiate(GreatPrefab, transform.position + new Vector3(0.3f, 0.3f, 0f), Quaternion.identity);
            
            UIManager.Instance.ScoreChange(80);
        }
        
        Sequence hitSequence = DOTween.Sequence();
        Sequence knockBackSequence = DOTween.Sequence();

        // Holds the knockback back by 0.03 s after the hit.
        hitSequence.AppendInterval(0.03f);
        
        // SetRelative moves the enemy 1 unit right of its current local x over 0.2 s, and Join
        // runs both fades over the same 0.2 s.
        knockBackSequence.Join(transform.DOLocalMoveX(1f, 0.2f).SetEase(Ease.OutQuad).SetRelative(true));
        knockBackSequence.Join(mainBodyRenderer.DOFade(0f, 0.2f));
        knockBackSequence.Join(shadowRenderer.DOFade(0f, 0.2f));

        hitSequence.Append(knockBackSequence);
        
        hitSequence.Play();
    }
}
