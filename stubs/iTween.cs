// Stands in for the iTween tweening library: a small tween component written from the game's calls.
// Each tween is an iTween component on its target GameObject, advanced in its Update; it is removed when
// it completes or is stopped. Hash keys are read without regard to case; numbers of any type are floats.
using System;
using System.Collections;
using UnityEngine;

namespace GarnoNo
{
    public class iTween : MonoBehaviour
    {
        // The order is iTween's: scenes store these as ints.
        public enum EaseType
        {
            easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
            easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
            easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
            easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
            easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
            easeInElastic, easeOutElastic, easeInOutElastic
        }

        public enum LoopType { none, loop, pingPong }

        // What a tween drives: a value handed to onupdate, or a transform property.
        private enum Kind { Value, Move, MoveBy, Scale, ScaleFrom, Rotate }

        private Hashtable args;
        private Kind kind;
        private object from, to;
        private float time, delay, clock;
        private bool local, unscaled, started, stopped;
        private EaseType ease;
        private LoopType loop;

        public static Hashtable Hash(params object[] args)
        {
            var hash = new Hashtable();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                hash[args[i]] = args[i + 1];
            }
            return hash;
        }

        public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
        public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
        public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
        public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }
        public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
        public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }

        /// <summary>Stops every tween on the object (not its children); stopped tweens make no more callbacks.</summary>
        public static void Stop(GameObject target) { StopWhere(target, null); }

        /// <summary>Stops the object's tweens that were given this "name".</summary>
        public static void StopByName(GameObject target, string name) { StopWhere(target, name); }

        private static void StopWhere(GameObject target, string name)
        {
            if (target == null) { return; }
            foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
            {
                if (tween.gameObject == target && (name == null || name == tween.args?["name"] as string))
                {
                    tween.Kill();
                }
            }
        }

        private static void Launch(GameObject target, Hashtable hash, Kind kind)
        {
            var a = new Hashtable();
            foreach (DictionaryEntry e in hash)
            {
                a[e.Key.ToString().ToLowerInvariant()] = e.Value;
            }
            iTween tween = target.AddComponent<iTween>();
            tween.args = a;
            tween.kind = kind;
            tween.time = a.Contains("time") ? F(a["time"]) : 1f;
            tween.delay = a.Contains("delay") ? F(a["delay"]) : 0f;
            tween.local = a["islocal"] is bool l && l;
            tween.unscaled = a["ignoretimescale"] is bool u && u;
            tween.ease = a.Contains("easetype") ? ToEase(a["easetype"]) : EaseType.easeOutExpo;
            tween.loop = a.Contains("looptype") ? (LoopType)Enum.Parse(typeof(LoopType), a["looptype"].ToString(), true) : LoopType.none;
            tween.from = a["from"];
            tween.to = a["to"];
            if (kind == Kind.ScaleFrom)
            {
                // The object jumps to the given scale now and grows back to where it was.
                Transform t = target.transform;
                tween.to = t.localScale;
                tween.from = tween.Aim(t.localScale, "scale");
                t.localScale = (Vector3)tween.from;
            }
            // Without a delay the tween starts now, reading where the object is at the call.
            if (tween.delay <= 0f)
            {
                tween.Begin();
            }
        }

        private void Update()
        {
            // A copy made by Instantiate carries no tween (these fields are not serialized): it goes.
            if (args == null) { Kill(); }
            if (stopped) { return; }
            clock += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (clock < delay) { return; }
            if (!started)
            {
                Begin();
                if (stopped) { return; }
            }
            float t = time > 0f ? (clock - delay) / time : 1f;
            if (t < 1f)
            {
                Step(Lerp(from, to, Ease(ease, t)));
                return;
            }
            if (loop == LoopType.none)
            {
                // Completes on the exact end value, then reports and goes.
                Step(Exact(to));
                if (stopped) { return; }
                stopped = true;
                Send("oncomplete", null);
                Destroy(this);
                return;
            }
            Step(Exact(to));
            if (loop == LoopType.pingPong)
            {
                object swap = from;
                from = to;
                to = swap;
            }
            clock = 0f;
            delay = 0f;
        }

        // Reads the start and end values (for transform tweens, where the object is now), takes the
        // property from older tweens driving it, and fires onstart.
        private void Begin()
        {
            started = true;
            Transform t = transform;
            switch (kind)
            {
                case Kind.Move:
                    from = local ? t.localPosition : t.position;
                    to = Aim((Vector3)from, "position");
                    break;
                case Kind.MoveBy:
                    from = t.position;
                    to = (Vector3)from + Aim(Vector3.zero, "amount");
                    break;
                case Kind.Scale:
                    from = t.localScale;
                    to = Aim((Vector3)from, "scale");
                    break;
                case Kind.Rotate:
                    // RotateBy amounts are whole turns.
                    from = t.localEulerAngles;
                    to = (Vector3)from + Aim(Vector3.zero, "amount") * 360f;
                    break;
            }
            if (kind != Kind.Value)
            {
                foreach (iTween other in GetComponentsInChildren<iTween>(true))
                {
                    if (other != this && other.gameObject == gameObject && other.started && Same(other.kind, kind))
                    {
                        other.Kill();
                    }
                }
            }
            Send("onstart", null);
        }

        private static bool Same(Kind a, Kind b)
        {
            return a == b || (a == Kind.Move || a == Kind.MoveBy) && (b == Kind.Move || b == Kind.MoveBy)
                || (a == Kind.Scale || a == Kind.ScaleFrom) && (b == Kind.Scale || b == Kind.ScaleFrom);
        }

        // The vector under key, or start, with any "x", "y", "z" keys put over it.
        private Vector3 Aim(Vector3 start, string key)
        {
            Vector3 v = args[key] is Vector3 given ? given : start;
            if (args.Contains("x")) { v.x = F(args["x"]); }
            if (args.Contains("y")) { v.y = F(args["y"]); }
            if (args.Contains("z")) { v.z = F(args["z"]); }
            return v;
        }

        private void Step(object value)
        {
            Transform t = transform;
            switch (kind)
            {
                case Kind.Value:
                    Send("onupdate", value);
                    return;
                case Kind.Move:
                    if (local) { t.localPosition = (Vector3)value; } else { t.position = (Vector3)value; }
                    break;
                case Kind.MoveBy:
                    t.position = (Vector3)value;
                    break;
                case Kind.Scale:
                case Kind.ScaleFrom:
                    t.localScale = (Vector3)value;
                    break;
                case Kind.Rotate:
                    t.localEulerAngles = (Vector3)value;
                    break;
            }
            Send("onupdate", null);
        }

        // Calls the method named under key on the "<key>target" object (this one by default), if any has it.
        private void Send(string key, object value)
        {
            if (stopped && key != "oncomplete") { return; }
            if (!(args[key] is string method)) { return; }
            object given = args[key + "target"];
            GameObject target = given == null ? gameObject : given as GameObject;
            if (target != null)
            {
                target.SendMessage(method, value);
            }
        }

        private void Kill()
        {
            if (stopped) { return; }
            stopped = true;
            Destroy(this);
        }

        private static float F(object o)
        {
            return Convert.ToSingle(o);
        }

        private static object Exact(object v)
        {
            return v is Color || v is Vector2 || v is Vector3 ? v : F(v);
        }

        private static EaseType ToEase(object o)
        {
            if (o is EaseType e) { return e; }
            if (o is string s) { return (EaseType)Enum.Parse(typeof(EaseType), s, true); }
            return (EaseType)Convert.ToInt32(o);
        }

        // Unclamped, so easeOutBack and the like overshoot.
        private static object Lerp(object a, object b, float e)
        {
            if (a is Color c) { return c + ((Color)b - c) * e; }
            if (a is Vector2 v2) { return v2 + ((Vector2)b - v2) * e; }
            if (a is Vector3 v3) { return v3 + ((Vector3)b - v3) * e; }
            float f = F(a);
            return f + (F(b) - f) * e;
        }

        // Each family has an "in" curve; "out" and "in-out" are its mirror images.
        private static float Ease(EaseType type, float t)
        {
            if (type == EaseType.linear) { return t; }
            int i = (int)type;
            int family = i < 21 ? i / 3 : 7 + (i - 23) / 3;
            switch ((i < 21 ? i : i - 23) % 3)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        // Families: quad, cubic, quart, quint, sine, expo, circ, bounce (not used by the scripts), back, elastic.
        private static float In(int family, float t)
        {
            switch (family)
            {
                case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                case 9: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * 2f * Mathf.PI / 3f);
                default: return Mathf.Pow(t, family + 2);
            }
        }
    }
}
