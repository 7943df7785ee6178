// Stand-in for iTween (global namespace): only MoveTo, which moves an object over `time` seconds
// and then sends `oncomplete` to `oncompletetarget`, with no receiver required.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 _from, _to;
    float _time, _elapsed;
    Hashtable _args;

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        Vector3 pos = target.transform.localPosition;
        tween._from = pos;
        tween._to = new Vector3(Value(args, "x", pos.x), Value(args, "y", pos.y), Value(args, "z", pos.z));
        tween._time = Value(args, "time", 1f);
        tween._args = args;
    }

    static float Value(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        // Here the move is linear and in local space; iTween's MoveTo eases by default
        // (easeOutExpo) and moves the world position unless islocal is set.
        transform.localPosition = Vector3.Lerp(_from, _to, _time > 0f ? _elapsed / _time : 1f);
        if (_elapsed < _time) return;
        enabled = false;
        Destroy(this);
        GameObject target = _args["oncompletetarget"] as GameObject ?? gameObject;
        if (_args.ContainsKey("oncomplete")) target.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], false);
    }
}
