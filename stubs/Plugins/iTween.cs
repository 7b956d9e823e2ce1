// Stand-in for the iTween animation plugin: only Hash and ValueTo. After "delay" simulated seconds it
// calls "onstart", then "onupdate" each frame with the value going from "from" to "to" over "time"
// seconds along "easetype", then "oncomplete", each by name on the target's components.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.components[0].StartCoroutine(Run(target, args));
    }

    static float F(Hashtable h, string key) { return h[key] == null ? 0 : Convert.ToSingle(h[key]); }

    static void Send(GameObject target, Hashtable h, string key, object arg)
    {
        if (h[key] != null) target.SendMessage((string)h[key], arg);
    }

    /// <summary>The eased share of the way at t in [0, 1].</summary>
    public static float Ease(string type, float t)
    {
        if (type == "easeOutElastic")
        {
            if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
            const float p = 0.3f;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
        }
        if (type == "easeOutQuad") return -t * (t - 2);
        return t;
    }

    static IEnumerator Run(GameObject target, Hashtable h)
    {
        float delay = F(h, "delay"), time = F(h, "time"), from = F(h, "from"), to = F(h, "to");
        if (delay > 0) yield return new WaitForSeconds(delay);
        Send(target, h, "onstart", null);
        float start = Time.time;
        while (true)
        {
            float t = time <= 0 ? 1 : Math.Min(1, (Time.time - start) / time);
            Send(target, h, "onupdate", from + (to - from) * Ease(h["easetype"] as string, t));
            if (t >= 1) break;
            yield return null;
        }
        Send(target, h, "oncomplete", null);
    }
}
