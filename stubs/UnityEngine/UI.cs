// Stand-in for the Unity engine (not the real engine): UI components (Graphic, Text, Image, Slider, CanvasScaler, Canvas).
namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public Color color = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
}

public class Text : Graphic
{
    public string text;
}

public class Image : Graphic { }

public class Slider : Behaviour
{
    float v;
    public float value { get => v; set => v = Mathf.Clamp01(value); }
}

public class CanvasScaler : Behaviour
{
    public float scaleFactor = 1;
}

public class Canvas : Behaviour { }
