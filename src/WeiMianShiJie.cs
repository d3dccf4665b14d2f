/*
 * Enemy that must be hit with an attack timed to its beat. While the player is in its lane, an
 * attack within greatTime of triggerTime hits it. Otherwise it hurts the player once its world x
 * is between -0.35 and -0.25. Out of lane, it is marked passed once greatTime has gone by. A hit
 * grades the timing, spawns effects and knocks the enemy back. ResetMelody restores enemies hit at
 * or after the checkpoint.
 */
using DG.Tweening;
using UnityEngine;

public class WeiMianShiJie : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    [Header("触发音效")]
    public AudioClip TriggerClip;
    [Header("子物体组件")]
    public SpriteRenderer mainBodyRenderer;
    public SpriteRenderer shadowRenderer;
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
    /// Signed timing error of the hit: negative is early, positive is late.
    /// </summary>
    private float biasTime;
    /// <summary>
    /// Local position before any knockback. ResetMelody moves x back to it.
    /// </summary>
    private Vector3 originPosition;
    private void OnEnable()
    {
        gameEvent.InitializeMelodyEvent += this.InitializeMelody;
        gameEvent.ResetMelodyEvent += this.ResetMelody;
    }
    private void OnDisable()
    {
        gameEvent.InitializeMelodyEvent -= this.InitializeMelody;
        gameEvent.ResetMelodyEvent -= this.ResetMelody;
        MelodyManager.Instance?.Unregister(this);
    }

    public void InitializeMelody()
    {
        isTrigger = false;
        // Recorded before any hit, so the knockback's relative move can be undone.
        this.originPosition = transform.localPosition;
        triggerTime = GameManager.Instance.TransformToTime(this.transform.position.x);
        int renderindex = (int)(transform.position.y / -0.5f);
        mainBodyRenderer.sortingLayerName = GameManager.renderList[renderindex];
        MelodyManager.Instance?.Register(this);
    }
    public void ResetMelody()
    {
        if (isTrigger == true&& this.triggerTime >= CheckPointManager.Instance.checkPointTime)
        {
            mainBodyRenderer.DOFade(1, 0.2f);
            shadowRenderer.DOFade(1, 0.2f);
            transform.DOLocalMoveX(originPosition.x, 0.2f);
            isTrigger = false;
        }
    }
    public void OnCustomUpdate(float currentTime)
    {
        if (GameManager.Instance.CurrentState != GameState.Playing)
        {
            return;
        }
        if (isTrigger == true)
        {
            return;
        }
        if (PlayerControl.Instance.transform.position.y == transform.position.y)
        {
            if (Mathf.Abs(InputManager.Instance.inputTime_Attack - triggerTime) <= GameManager.greatTime)
            {
                TriggerMelody();
            }
            else
            {
                // The open interval means an x of exactly -0.25 or -0.35 does not hurt. isTrigger
                // stops the hurt from repeating on later frames while x stays in range.
                if(transform.position.x<-0.25f&&transform.position.x>-0.35f)
                {
                    this.isTrigger = true;
                    PlayerControl.Instance.Hurt();
                }
            }
        }
        else
        {
            // Out of lane, the enemy is closed out once the time is more than greatTime past its
            // beat.
            if (currentTime - triggerTime > GameManager.greatTime)
            {
                this.isTrigger = true;
            }
        }
    }
    private void TriggerMelody()
    {
        isTrigger = true;
        // For example, triggerTime 5.00 and input at 5.03 give biasTime 0.03.
        biasTime = InputManager.Instance.inputTime_Attack - triggerTime;
        PlayerControl.Instance.Attack(TriggerClip, biasTime);
        // Consumes the press by setting the input to -1, the value the Run state treats as no
        // input.
        InputManager.Instance.inputTime_Attack = -1f;
        // Sets the layer on the spawned copy, not the prefab asset, so it draws in the enemy's lane.
        Instantiate(HitFXPrefab, this.transform.position + new Vector3(0.3f, 0.25f, 0), Quaternion.identity, PlayerControl.Instance.transform)
            .GetComponent<SpriteRenderer>().sortingLayerName = mainBodyRenderer.sortingLayerName;
        Instantiate(HitParticle, this.transform.position + new Vector3(0.3f, 0.25f, 0), HitParticle.transform.rotation);
        // The absolute error picks the grade. For example, if perfectTime were 0.05, a bias of
        // -0.03 gives Perfect and 100 points, and 0.07 gives Great and 80 points.
        if (Mathf.Abs(biasTime) <= GameManager.perfectTime)
        {
            Instantiate(PerfectPrefab, this.transform.position + new Vector3(0.3f, 0.3f, 0), Quaternion.identity);
            UIManager.Instance.ScoreChange(100);
        }
        else
        {
            Instantiate(GreatPrefab, this.transform.position + new Vector3(0.3f, 0.3f, 0), Quaternion.identity);
            UIManager.Instance.ScoreChange(80);
        }
        Sequence hitSequence = DOTween.Sequence();
        Sequence knockBackSequence = DOTween.Sequence();
        // A 0.03 s pause runs first. Then the joined knockback moves the enemy 1 unit in local x
        // relative to where it is, while both renderers fade out over 0.2 s.
        hitSequence.AppendInterval(0.03f);
        knockBackSequence.Join(transform.DOLocalMoveX(1, 0.2f).SetEase(Ease.OutQuad).SetRelative(true));
        knockBackSequence.Join(mainBodyRenderer.DOFade(0, 0.2f));
        knockBackSequence.Join(shadowRenderer.DOFade(0, 0.2f));
        hitSequence.Append(knockBackSequence);
        hitSequence.Play();
    }
}
