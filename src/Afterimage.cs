/*
 * Makes a fading copy of the player's current look for a trail effect. On enable it copies the
 * player's sprite, sorting layer and position, sets alpha back to 1, and fades to transparent.
 * Update hands the object back to PlayerControl's pool once its time is up.
 */
using DG.Tweening;
using UnityEngine;

public class Afterimage : MonoBehaviour
{
    private SpriteRenderer thisRenderer;
    private float activeDuration;
    private float disableTime;

    private void Awake()
    {
        thisRenderer = GetComponent<SpriteRenderer>();
    }
    private void OnEnable()
    {
        // Lifetime is four switch times. For example, a switchTime of 0.05 gives 0.2 s of fade
        // before the object returns to the pool.
        activeDuration = PlayerControl.Instance.switchTime * 4;
        disableTime = Time.time + activeDuration;
        SpriteRenderer playerRenderer = PlayerControl.Instance.mainBodyRenderer;
        thisRenderer.sprite = playerRenderer.sprite;
        thisRenderer.sortingLayerName = playerRenderer.sortingLayerName;
        thisRenderer.color = new Color(thisRenderer.color.r, thisRenderer.color.g, thisRenderer.color.b, 1);
        transform.position = PlayerControl.Instance.transform.position;
        // SetUpdate(true) runs the fade on unscaled time.
        this.thisRenderer.DOFade(0, this.activeDuration).SetEase(Ease.OutQuad).SetUpdate(true);
    }
    private void Update()
    {
        if (Time.time >= disableTime)
        {
            PlayerControl.Instance.ReturnPool(gameObject);
        }
    }
    private void OnDisable()
    {
        // Stops the fade when the object is pooled, so a reused copy starts its new fade from full
        // alpha.
        thisRenderer.DOKill();
    }
}
