// Stands in for NGUI's events: EventDelegate, UIEventListener, UIEventTrigger, UIButton, UICamera, UIPlaySound. A click is SendMessage("OnClick") on the object.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    // Calls every delegate of the list
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null && del.mCallback != null)
            {
                del.mCallback();
            }
        }
    }

    // The list holds just this callback
    public static void Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        list.Add(new EventDelegate(callback));
    }

    // Adds the callback unless the list has it already
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && Equals(del.mCallback, callback))
            {
                return;
            }
        }
        list.Add(new EventDelegate(callback));
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && Equals(list[i].mCallback, callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}

// Forwards the messages NGUI sends an object to delegates
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    private void OnClick()
    {
        UIButton.strLastClickName = name;
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

/// <summary>
/// Empty here; NGUI's UIEventTrigger holds onClick and other event lists.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
    public static UIButton current;
    // the game's addition: the name of the last button clicked, which the guide waits for
    public static string strLastClickName = "";
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        // Tests only enabled; NGUI's UIButton tests isEnabled, which also needs an enabled
        // collider.
        if (current == null && enabled)
        {
            strLastClickName = name;
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

public class UICamera : MonoBehaviour
{
    public LayerMask eventReceiverMask = -1;
}

public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
}
