// Stands in for NGUI's controls (UIInput, UIToggle, UIProgressBar, UISlider, UIScrollBar, UIPopupList, UIScrollView, UIDragScrollView, UIGrid): they keep their state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    private string mValue = "";
    public List<EventDelegate> onChange = new List<EventDelegate>();

    // Setting a new value calls onChange
    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue != value)
            {
                // Only the text is stored. NGUI's UIInput also validates it, applies its character
                // limit and shows it on its label.
                mValue = value;
                EventDelegate.Execute(onChange);
            }
        }
    }
}

// A click flips it; in a group (group != 0) turning one on turns the others off
public class UIToggle : UIWidgetContainer
{
    private static readonly List<UIToggle> list = new List<UIToggle>();
    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [NonSerialized] private bool mIsActive;
    [NonSerialized] private bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else if (group == 0 || value || optionCanBeNone)
            {
                Set(value);
            }
        }
    }

    public bool isChecked
    {
        get { return value; }
        set { this.value = value; }
    }

    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle toggle in list)
        {
            if (toggle.group == group && toggle.mIsActive)
            {
                return toggle;
            }
        }
        return null;
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Start()
    {
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    private void Set(bool state)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (group != 0 && state)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other.group == group)
                {
                    other.Set(false);
                }
            }
        }
        mIsActive = state;
        EventDelegate.Execute(onChange);
    }
}

public class UIProgressBar : UIWidgetContainer
{
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        // Only the clamped number is kept. NGUI also redraws the bar and runs its onChange
        // delegates when the value changes.
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

public class UIPopupList : UIWidgetContainer
{
}

public class UIScrollView : MonoBehaviour
{
    [NonSerialized] private Vector3 mStartPosition;

    private void Awake()
    {
        mStartPosition = transform.localPosition;
    }

    // Back to where the view started, its content's top-left corner
    public void ResetPosition()
    {
        // NGUI instead moves the view so the content's bounds line up with the panel's top-left
        // corner. Here the local position saved in Awake is simply restored.
        transform.localPosition = mStartPosition;
    }
}

public class UIDragScrollView : MonoBehaviour
{
}

// Lays its children out in cells, row by row (Horizontal) or column by column (Vertical)
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow;

    private void Start()
    {
        Reposition();
    }

    private void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int x = 0;
        int y = 0;
        foreach (Transform t in transform)
        {
            if (!t || (hideInactive && !t.gameObject.activeSelf))
            {
                continue;
            }
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
