// Stand-in for the iTween tweening library, which no registry serves here: ScaleTo really scales the
// object over time after delay along the ease-in-circ curve, run by the frame loop.
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour {
    public enum EaseType { easeInCirc }

    Vector3 from, to;
    float time, delay, timer;

    public static Hashtable Hash(params object[] args) {
        var h = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    public static void ScaleTo(GameObject target, Hashtable args) {
        var t = target.AddComponent<iTween>();
        t.from = target.transform.localScale;
        t.to = new Vector3((float)args["x"], (float)args["y"], (float)args["z"]);
        t.time = (float)args["time"];
        t.delay = (float)args["delay"];
    }

    public static void Stop(GameObject target) {
        foreach (var t in target.comps.OfType<iTween>()) {
            t.enabled = false;
        }
    }

    void Update() {
        timer += Time.deltaTime;
        if (timer < delay) {
            return;
        }
        float p = System.Math.Min((timer - delay) / time, 1);
        transform.localScale = from + (to - from) * (1 - Mathf.Sqrt(1 - p * p));
        if (p >= 1) {
            enabled = false;
        }
    }
}
