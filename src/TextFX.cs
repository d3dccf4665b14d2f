/*
 * Animates popup text: on enable it rises by moveHeight, scales up and back down, then fades out,
 * and it destroys its object when the whole sequence ends.
 */
using DG.Tweening;
using UnityEngine;

public class TextFX : MonoBehaviour
{
    private Vector3 originalScale;
    private SpriteRenderer spriteRenderer;
    
    [Header("动画参数")]
    public static float maxScale = 1.3f;
    public static float moveHeight = 0.3f;
    public static float vibrationDuration  = 0.5f;
    public static float fadeDuration = 0.5f;
    
    private void OnEnable()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        originalScale = transform.localScale;
        
        PlayAnimation();
    }
    
    private void PlayAnimation()
    {
        transform.localScale = originalScale;
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1f);
        
        Sequence effectSequence = DOTween.Sequence();
        
        // With the defaults, the rise lasts 1.0 s, while the pop (0.15 + 0.2 s) and the fade (0.5
        // s) end at 0.85 s, so destruction waits for the rise to finish.
        effectSequence.Join(transform.DOMoveY(transform.position.y + moveHeight, vibrationDuration + fadeDuration).SetEase(Ease.OutSine));
        
        Sequence popSequence = DOTween.Sequence();
        popSequence.Append(transform.DOScale(originalScale * maxScale, vibrationDuration * 0.3f).SetEase(Ease.OutQuad));
        popSequence.Append(transform.DOScale(originalScale, vibrationDuration * 0.4f).SetEase(Ease.OutBack));
        popSequence.Append(spriteRenderer.DOFade(0f, fadeDuration).SetEase(Ease.InExpo));
        
        effectSequence.Join(popSequence);

        // The sequence is never reused, because its object is destroyed when it completes.
        effectSequence.OnComplete(() => { Destroy(gameObject); });

        effectSequence.Play();
    }
}
