/*
 * Scrolls three layered background materials by moving each one's main texture offset at its own
 * speed per second, with all offsets set to zero on Awake and speedMultiplier scaling every layer
 * together.
 */
using DG.Tweening;
using UnityEngine;

public class MainMenuBackground : MonoBehaviour
{
    [Header("背景材质")]
    public Material ForeMaterial;
    public Material MidMaterial;
    public Material BackMaterial;
    [Header("背景移动速度")]
    public Vector2 foreSpeed;
    public Vector2 midSpeed;
    public Vector2 backSpeed;

    private float speedMultiplier = 1f;

    private void Awake()
    {
        ResetTextureOffsets();
    }

    void Update()
    {
        float deltaTime = Time.deltaTime * speedMultiplier;
        ScrollMaterial(ForeMaterial, foreSpeed, deltaTime);
        ScrollMaterial(MidMaterial, midSpeed, deltaTime);
        ScrollMaterial(BackMaterial, backSpeed, deltaTime);
    }

    // 更新材质贴图偏移
    private void ScrollMaterial(Material mat, Vector2 speed, float delta)
    {
        if (mat == null) return;
        // The offset keeps growing each frame; for example, a speed of (0.1, 0) moves the texture
        // 0.2 along U over two seconds.
        mat.mainTextureOffset += speed * delta;
    }

    // 初始化偏移值
    private void ResetTextureOffsets()
    {
        if (ForeMaterial) ForeMaterial.mainTextureOffset = Vector2.zero;
        if (MidMaterial) MidMaterial.mainTextureOffset = Vector2.zero;
        if (BackMaterial) BackMaterial.mainTextureOffset = Vector2.zero;
    }
}
