/*
 * Scrolls three background materials by adding to their texture offsets every frame, each at its
 * own speed, all scaled by one shared multiplier. Awake publishes the singleton and zeroes the
 * offsets, Update advances them, and SetBackgroundState switches the multiplier to run the scroll
 * forward, reverse it or freeze it.
 */
using UnityEngine;

public class BackgroundControl : MonoBehaviour
{
    public static BackgroundControl Instance { get; private set; }
    
    [Header("背景材质")]
    public Material ForeMaterial;
    public Material MidMaterial;
    public Material BackMaterial;
    
    [Header("背景移动速度")]
    public Vector2 foreSpeed;
    public Vector2 midSpeed;
    public Vector2 backSpeed;
    
    /// <summary>
    /// Sign and scale for every layer's scroll: 1 runs forward, -1 reverses, 0 freezes.
    /// </summary>
    private float speedMultiplier = 1f;

    private void Awake()
    {
        Instance = this;
        
        // Starts every layer from a zero offset whenever this component wakes, so scrolling never
        // begins from an offset left over from before.
        ResetTextureOffsets();
    }

    private void Update()
    {
        // The multiplier is folded into delta once, so all three layers change direction or stop
        // together.
        float delta = Time.deltaTime * speedMultiplier;
        ScrollMaterial(ForeMaterial, foreSpeed, delta);
        ScrollMaterial(MidMaterial, midSpeed, delta);
        ScrollMaterial(BackMaterial, backSpeed, delta);
    }

    private void ScrollMaterial(Material mat, Vector2 speed, float delta)
    {
        if (mat == null) return;
                
        // Example: a speed of (0.1, 0) and a delta of 0.016 add 0.0016 to x each frame, and with a
        // multiplier of -1 the same amount is subtracted instead.
        mat.mainTextureOffset += speed * delta;
    }

    private void ResetTextureOffsets()
    {        
        if (ForeMaterial)
        {
            ForeMaterial.mainTextureOffset = Vector2.zero;
        }

        if (MidMaterial)
        {
            MidMaterial.mainTextureOffset = Vector2.zero;
        }

        if (BackMaterial)
        {
            BackMaterial.mainTextureOffset = Vector2.zero;
        }
    }

    /// <summary>
    /// Any value other than -1, 0 or 1 stops the scroll, the same as 0.
    /// </summary>
    public void SetBackgroundState(int stateType)
    {
        switch (stateType)
        {
            case -1:
            {
                speedMultiplier = -1f;
                break;
            }
            case 0:
            {
                speedMultiplier = 0f;
                break;
            }
            case 1:
            {
                speedMultiplier = 1f;
                break;
            }
            default:
            {
                speedMultiplier = 0f;
                break;
            }
        }
    }
}
