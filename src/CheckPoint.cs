/*
 * Fires once, when the player's x reaches this marker. It saves the parent's x as the checkpoint,
 * plays the Open animation, and briefly shows a secondary sprite that grows and fades over 0.5 s
 * before it is hidden again. Start caches the player's transform, so PlayerControl.Instance must
 * already exist by then.
 */
using DG.Tweening;
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    [Header("副图层动画对象")]
    public GameObject vicePic;
    
    /// <summary>
    /// Latches after the first pass; nothing here clears it, so each checkpoint saves only once.
    /// </summary>
    private bool isTriggered;
    private Animator anim;
    private SpriteRenderer viceRenderer;
    private Transform playerTransform;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        viceRenderer = vicePic.GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        playerTransform = PlayerControl.Instance.transform;
    }

    private void Update()
    {
        if (isTriggered)
        {
            return;
        }

        // The 0.05 margin fires the marker slightly before the player's x actually reaches it.
        if (transform.position.x <= playerTransform.position.x + 0.05f)
        {
            isTriggered = true;
            
            // Saves the parent's x with y and z zeroed, not this object's own position.
            GameManager.Instance.SaveCheckPoint(new Vector3(transform.parent.position.x, 0, 0));
            
            anim.Play("Open");

            // 设置副图层的初始状态
            vicePic.SetActive(true);
            vicePic.transform.localScale = Vector3.one;
            viceRenderer.color = Color.white;
            
            // 副图层放大并淡出
            Sequence spriteSequence = DOTween.Sequence();
            spriteSequence.Append(vicePic.transform.DOScale(1.2f, 0.5f));
            // Join starts the fade together with the scale-up, so both last the same 0.5 s.
            spriteSequence.Join(viceRenderer.DOFade(0f, 0.5f));
            
            // 序列完成后隐藏副图层
            spriteSequence.OnComplete(() => {
                vicePic.SetActive(false);
            });
            
            spriteSequence.SetAutoKill(true);
            
            // 播放序列
            spriteSequence.Play();
        }
    }
}
