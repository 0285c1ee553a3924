// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha, TweenFOV), TypewriterEffect and UISpriteAnimation.
using System;
using System.Collections.Generic;
using UnityEngine;

// Goes from "from" to "to" over duration seconds after delay, then calls onFinished and disables itself
public abstract class UITweener : MonoBehaviour
{
    public static UITweener current;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    [NonSerialized] private bool mStarted;
    [NonSerialized] private float mStartTime;
    [NonSerialized] private float mFactor;

    private void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
        {
            return;
        }
        mFactor += duration > 0f ? Time.deltaTime / duration : 1f;
        if (mFactor < 1f - 1e-4f)
        {
            OnUpdate(mFactor);
            return;
        }
        mFactor = 1f;
        OnUpdate(1f);
        enabled = false;
        UITweener before = current;
        current = this;
        EventDelegate.Execute(onFinished);
        current = before;
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(0f);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}

// The alpha of the widget or panel on the same object
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIRect rect = (UIRect)gameObject.Existing(typeof(UIRect));
        if (rect != null)
        {
            rect.alpha = from * (1f - factor) + to * factor;
        }
    }
}

// The field of view of the camera on the same object
public class TweenFOV : UITweener
{
    public float from = 45f;
    public float to = 45f;

    protected override void OnUpdate(float factor)
    {
        Camera cam = (Camera)gameObject.Existing(typeof(Camera));
        if (cam != null)
        {
            cam.fieldOfView = from * (1f - factor) + to * factor;
        }
    }
}

// Shows the label's text a few characters a second, then removes itself
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 40;
    [NonSerialized] private UILabel mLabel;
    [NonSerialized] private string mText;
    [NonSerialized] private float mShown;

    private void Update()
    {
        if (mLabel == null)
        {
            mLabel = (UILabel)gameObject.Existing(typeof(UILabel));
            if (mLabel == null)
            {
                return;
            }
            mText = mLabel.text;
        }
        mShown += Time.deltaTime * Mathf.Max(1, charsPerSecond);
        int count = Math.Min(mText.Length, (int)mShown);
        mLabel.text = mText.Substring(0, count);
        if (count >= mText.Length)
        {
            Destroy(this);
        }
    }
}

// Its frames are the atlas's sprites, and the atlases are not here
public class UISpriteAnimation : MonoBehaviour
{
    public void Reset()
    {
    }
}
