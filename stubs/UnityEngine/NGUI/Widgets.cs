// Stands in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UIPanel): they keep their state, nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public virtual float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
    private Color mColor = Color.white;
    private bool mIsVisible = true;
    public int width = 100;
    public int height = 100;
    public int depth;
    public bool autoResizeBoxCollider;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public bool isVisible
    {
        get { return mIsVisible; }
    }

    // True when the visibility changed
    public bool UpdateVisibility(bool visible)
    {
        if (mIsVisible == visible)
        {
            return false;
        }
        mIsVisible = visible;
        return true;
    }

    // Whole pixels and unit scale
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
        Vector3 ls = transform.localScale;
        transform.localScale = new Vector3(ls.x < 0f ? -1f : 1f, ls.y < 0f ? -1f : 1f, 1f);
    }

    // The box collider takes the widget's size
    public void ResizeCollider()
    {
        BoxCollider box = gameObject.GetComponent<BoxCollider>();
        if (box != null)
        {
            box.size = new Vector3(width, height, box.size.z);
        }
    }
}

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight
    }

    private string mText = "";
    public int fontSize = 16;
    public Overflow overflowMethod = Overflow.ShrinkContent;

    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (autoResizeBoxCollider)
            {
                ResizeCollider();
            }
        }
    }

    // Each character half the font size wide, a line the font size high, colour codes like [ff0000] and [-] left out
    public Vector2 printedSize
    {
        get
        {
            string[] lines = System.Text.RegularExpressions.Regex.Replace(mText, @"\[([0-9a-fA-F]{6}|-)\]", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = System.Math.Max(longest, line.Length);
            }
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
        }
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced
    }

    public enum FillDirection
    {
        Horizontal,
        Vertical,
        Radial90,
        Radial180,
        Radial360
    }

    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Radial360;
    private float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    // the game's addition: the alpha channel of a split texture
    public Texture alphaTexture;

    // The game's addition: cover the screen of a UI laid out designWidth pixels wide
    public void MakeFullScreenPixel(int designWidth)
    {
        width = designWidth;
        height = designWidth * Screen.height / Screen.width;
    }
}

/// <summary>
/// Empty here; NGUI's UIAtlas holds the sprite list and material, so sprite names are never checked
/// against it.
/// </summary>
public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : UIRect
{
    public int depth;
}
