/*
 * Pickup that is collected on its beat with no button press. At or after triggerTime, if the
 * player is in its lane, it plays a sound, spawns a marker, adds 100 points, and grows while
 * fading out. Once greatTime has passed without collection, it is marked done as missed.
 * ResetMelody brings back pickups at or after the checkpoint.
 */
using DG.Tweening;
using UnityEngine;

public class StarSound : MonoBehaviour, IUpdatableMelodyObject
{
    [Header("游戏事件")]
    public EventSO gameEvent;
    [Header("触发音效")]
    public AudioClip TriggerClip;
    [Header("子物体组件")]
    public SpriteRenderer mainBodyRenderer;
    public SpriteRenderer shadowRenderer;
    [Header("Get预制体")]
    public GameObject getPrefab;
    private bool isTrigger;
    private float triggerTime;
    public float TriggerTime => triggerTime;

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
        isTrigger=false;
        this.triggerTime = GameManager.Instance.TransformToTime(transform.position.x);
        MelodyManager.Instance?.Register(this);
        // Both renderers use the lane's sorting layer. For example, y = -0.5 gives index 1.
        int renderindex = (int)(transform.position.y / -0.5f);
        mainBodyRenderer.sortingLayerName = GameManager.renderList[renderindex];
        shadowRenderer.sortingLayerName = GameManager.renderList[renderindex];
    }

    public void ResetMelody()
    {
        if (this.isTrigger == true&&this.triggerTime>=CheckPointManager.Instance.checkPointTime)
        {
            isTrigger = false;
            // Reverses the collect tween: full alpha and scale 1 again.
            mainBodyRenderer.DOFade(1, 0.2f);
            shadowRenderer.DOFade(1, 0.2f);
            transform.DOScale(1, 0.2f);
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
        // The miss test comes first. For example, with triggerTime 10 and greatTime 0.1,
        // collection can happen from 10 up to 10.1 if the lane matches. At 10.1 or later it is
        // marked missed.
        if (currentTime >= triggerTime + GameManager.greatTime)
        {
            this.isTrigger = true;
        }
        else if (currentTime>=triggerTime&&PlayerControl.Instance.transform.position.y == transform.position.y)
        {
            TriggerMelody();
        }
    }
    private void TriggerMelody()
    {
        isTrigger = true;
        AudioManager.Instance.TriggerSFX(TriggerClip);
        Instantiate(getPrefab, this.transform.position + new Vector3(0.2f, 0.3f, 0), Quaternion.identity);
        UIManager.Instance.ScoreChange(100);
        // The scale and both fades are joined, so they run together over 0.2 s.
        Sequence seq = DOTween.Sequence();
        seq.Join(transform.DOScale(1.5f, 0.2f).SetEase(Ease.OutQuad));
        seq.Join(mainBodyRenderer.DOFade(0, 0.2f));
        seq.Join(shadowRenderer.DOFade(0, 0.2f));
        seq.Play();
    }
}
