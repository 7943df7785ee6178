// Stand-in for NGUI (global namespace): not NGUI itself, only the widgets, tweens, scroll parts and
// EventDelegate that the scripts use. Nothing is drawn; `show` prints the widgets' state.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;
    public EventDelegate(Callback call) { callback = call; }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        list.Add(new EventDelegate(callback));
    }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        // A callback already in the list is added again here, whereas NGUI's Add returns the
        // existing entry.
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.callback();
    }
}

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 30;
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
}

/// <summary>Reposition lays the children out in a column, cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 100f;
    void Start() { Reposition(); }
    public void Reposition()
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).localPosition = new Vector3(0f, -i * cellHeight, 0f);
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();
    public OnDragNotification onDragStarted;
    public OnDragNotification onStoppedMoving;
    /// <summary>
    /// Does nothing here; NGUI's ResetPosition moves the content back to its starting position.
    /// </summary>
    public void ResetPosition() { }
}

/// <summary>CenterOn centres a child and calls onCenter; enabling it again centres on the child nearest the centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;

    void OnEnable()
    {
        Transform nearest = null;
        foreach (Transform child in transform)
            if (child.gameObject.activeInHierarchy && (nearest == null
                || System.Math.Abs(child.localPosition.y + transform.localPosition.y) < System.Math.Abs(nearest.localPosition.y + transform.localPosition.y)))
                nearest = child;
        if (nearest != null) CenterOn(nearest);
    }
    public void CenterOn(Transform target)
    {
        // Moves this transform at once, whereas NGUI's CenterOn springs the scroll view's panel
        // there over several frames.
        transform.localPosition = new Vector3(0f, -target.localPosition.y, 0f);
        if (onCenter != null) onCenter(target.gameObject);
    }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float _value = 1f;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public float value
    {
        get { return _value; }
        set
        {
            value = Mathf.Clamp01(value);
            if (value == _value) return;
            _value = value;
            EventDelegate.Execute(onChange);
        }
    }
}

/// <summary>Plays once from `from` to `to` over duration while enabled, then disables itself and runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float factor;

    void Update()
    {
        factor += duration > 0f ? Time.deltaTime / duration : 1f;
        Sample(Mathf.Clamp01(factor));
        if (factor >= 1f)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }
    public void ResetToBeginning()
    {
        factor = 0f;
        Sample(0f);
    }
    public void SetOnFinished(EventDelegate.Callback callback) { EventDelegate.Set(onFinished, callback); }
    protected abstract void Sample(float t);
}

public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f);
    public Vector3 to = new Vector3(1f, 1f, 1f);
    protected override void Sample(float t) { transform.localScale = Vector3.Lerp(from, to, t); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void Sample(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    protected override void Sample(float t)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color.a = from + (to - from) * t;
    }
}

/// <summary>A tap sends functionName to the target (itself when none is set).</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    /// <summary>
    /// Sends no argument and requires a receiver here, whereas NGUI's UIButtonMessage passes the
    /// clicked object and does not require one.
    /// </summary>
    void OnClick() { (target != null ? target : gameObject).SendMessage(functionName); }
}
