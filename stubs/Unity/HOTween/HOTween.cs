// Stand-in for HOTween (Holoville): only the members the game calls, interpolating for real on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p);
    }
}

namespace Holoville.HOTween.Core.Easing
{
    // Robert Penner's curves on a normalized time t in [0, 1]. Every family is written once as its "In" curve:
    // Out(t) = 1 - In(1 - t) and InOut is In on the first half, Out on the second, which equals Penner's formulas
    // (InOutElastic uses period 0.45 and InOutBack overshoot * 1.525, as in his code).
    internal static class Eases
    {
        const float Overshoot = 1.70158f;

        internal static float Ease(EaseType type, float t)
        {
            if (type == EaseType.Linear) return t;
            int family = ((int)type - 1) / 3, mode = ((int)type - 1) % 3;
            float period = type == EaseType.EaseInOutElastic ? 0.45f : 0.3f;
            float s = type == EaseType.EaseInOutBack ? Overshoot * 1.525f : Overshoot;
            if (mode == 0) return In(family, t, period, s);
            if (mode == 1) return 1 - In(family, 1 - t, period, s);
            return t < 0.5f ? In(family, 2 * t, period, s) / 2 : 1 - In(family, 2 - 2 * t, period, s) / 2;
        }

        // Families in EaseType order: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
        static float In(int family, float t, float period, float s)
        {
            switch (family)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7:
                    if (t == 0 || t == 1) return t;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - period / 4) * 2 * Math.PI / period));
                case 8: return t * t * ((s + 1) * t - s);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInSine, EaseOutSine, EaseInOutSine,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic, EaseInOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart,
        EaseInQuint, EaseOutQuint, EaseInOutQuint,
        EaseInExpo, EaseOutExpo, EaseInOutExpo,
        EaseInCirc, EaseOutCirc, EaseInOutCirc,
        EaseInElastic, EaseOutElastic, EaseInOutElastic,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInBounce, EaseOutBounce, EaseInOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }

    public class TweenEvent
    {
        internal TweenEvent(object[] parms) { this.parms = parms; }

        public object[] parms { get; }
    }

    public class TweenParms
    {
        internal readonly List<(string name, object end, bool relative)> props = new List<(string, object, bool)>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal UpdateType? updateType;
        internal Delegate onComplete, onStart, onUpdate;
        internal object[] completeParms;

        public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }
        public TweenParms Prop(string propName, object endValue, bool isRelative) { props.Add((propName, endValue, isRelative)); return this; }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        public TweenParms Delay(float delay) { this.delay = delay; return this; }
        public TweenParms Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public TweenParms UpdateType(UpdateType updateType) { this.updateType = updateType; return this; }
        // An argument-less anonymous method (delegate { ... }) fits both OnComplete forms; C# would call that ambiguous.
        [OverloadResolutionPriority(1)]
        public TweenParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] parms)
        {
            onComplete = function; completeParms = parms; return this;
        }
        public TweenParms OnStart(TweenDelegate.TweenCallback function) { onStart = function; return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallback function) { onUpdate = function; return this; }

        internal TweenParms Copy() { return (TweenParms)MemberwiseClone(); }
    }

    public class SequenceParms
    {
        internal Delegate onComplete;
        internal UpdateType? updateType;

        public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = function; return this; }
        public SequenceParms UpdateType(UpdateType updateType) { this.updateType = updateType; return this; }
    }

    public static class HOTween
    {
        public static UpdateType defUpdateType = UpdateType.Update;

        internal static readonly List<Tweener> tweens = new List<Tweener>();
        internal static readonly List<Sequence> sequences = new List<Sequence>();

        static HOTween() { Player.TweenTick += DoUpdate; }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms);
            tweens.Add(tweener);
            return tweener;
        }

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        public static Tweener To(object target, float duration, string propName, object endValue, bool isRelative, EaseType easeType, float delay)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue, isRelative).Ease(easeType).Delay(delay));
        }

        public static int Kill(object target)
        {
            int count = 0;
            foreach (Tweener tweener in Of(target))
            {
                tweener.killed = true;
                tweens.Remove(tweener);
                count++;
            }
            return count;
        }

        public static bool IsTweening(object target)
        {
            return Of(target).Exists(t => !t.paused && (t.owner == null || !t.owner.paused));
        }

        public static int Pause(object target) { return SetPaused(target, true); }

        public static int Play(object target) { return SetPaused(target, false); }

        static int SetPaused(object target, bool paused)
        {
            List<Tweener> found = Of(target);
            foreach (Tweener tweener in found) tweener.paused = paused;
            return found.Count;
        }

        // Live tweeners of the target, running on their own or inside a playing sequence.
        static List<Tweener> Of(object target)
        {
            List<Tweener> found = tweens.FindAll(t => ReferenceEquals(t.target, target) && !t.killed);
            foreach (Sequence sequence in sequences) found.AddRange(sequence.Live(target));
            return found;
        }

        internal static bool Gone(object target)
        {
            return target == null || (target is UnityEngine.Object unityObject && unityObject == null);
        }

        internal static void Fire(Delegate callback, object[] parms)
        {
            try
            {
                if (callback is TweenDelegate.TweenCallback plain) plain();
                else if (callback is TweenDelegate.TweenCallbackWParms withParms) withParms(new TweenEvent(parms));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("HOTween: a tween callback threw: " + e);
            }
        }

        // A tween that cannot be written (end value of the wrong type, a getter or setter throwing) is dropped.
        internal static float Step(Tweener tweener, float dt)
        {
            try
            {
                return tweener.Advance(dt);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("HOTween: dropping a tween that failed: " + (e.InnerException ?? e));
                tweener.killed = true;
                tweens.Remove(tweener);
                return 0;
            }
        }

        /// <summary>
        /// All update types advance in this one tick of the stub's frame loop, and only
        /// TimeScaleIndependentUpdate changes the timing by using unscaled time. HOTween instead
        /// runs Update, LateUpdate and FixedUpdate tweens from its own component's matching Unity
        /// callbacks.
        /// </summary>
        static void DoUpdate()
        {
            float scaled = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (Tweener tweener in tweens.ToArray())
            {
                if (tweener.killed || tweener.owner != null) continue;
                Step(tweener, tweener.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaled : scaled);
            }
            foreach (Sequence sequence in sequences.ToArray())
            {
                sequence.Advance(sequence.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaled : scaled);
            }
        }
    }

    public class Tweener
    {
        internal readonly object target;
        internal readonly UpdateType updateType;
        internal Sequence owner;
        internal bool killed, paused, completed;
        readonly float duration;
        readonly TweenParms parms;
        readonly List<PropTween> props = new List<PropTween>();
        bool started;
        float delayLeft, time;
        int loop;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            this.parms = parms.Copy();
            updateType = parms.updateType ?? HOTween.defUpdateType;
            delayLeft = parms.delay;
            foreach ((string name, object end, bool relative) in parms.props)
            {
                PropTween prop = PropTween.Find(target, name, end, relative);
                if (prop != null) props.Add(prop);
            }
        }

        // Moves the tween on by dt seconds. Returns the time left over once it has completed, or -1 while it runs.
        internal float Advance(float dt)
        {
            if (killed || completed || HOTween.Gone(target))
            {
                killed |= !completed;
                HOTween.tweens.Remove(this);
                return 0;
            }
            if (paused) return -1;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return -1;
                dt = -delayLeft;
                delayLeft = 0;
            }
            if (!started)
            {
                started = true;
                foreach (PropTween prop in props) prop.Start(target);
                HOTween.Fire(parms.onStart, null);
                if (killed) return 0;
            }
            time += dt;
            int loops = parms.loops == 0 ? 1 : parms.loops;
            while (duration > 0 && time >= duration && (loops < 0 || loop < loops - 1))
            {
                time -= duration;
                loop++;
                if (parms.loopType == LoopType.Incremental) props.ForEach(p => p.Shift());
            }
            bool done = duration <= 0 || (loops > 0 && time >= duration);
            float position = done ? 1 : time / duration;
            if (parms.loopType == LoopType.Yoyo && loop % 2 == 1) position = 1 - position;
            float eased = done ? position : Eases.Ease(parms.ease, position);
            foreach (PropTween prop in props) prop.Apply(target, eased);
            HOTween.Fire(parms.onUpdate, null);
            if (!done || killed) return killed ? 0 : -1;
            completed = true;
            HOTween.tweens.Remove(this);
            HOTween.Fire(parms.onComplete, parms.completeParms);
            return duration > 0 ? time - duration : dt;
        }

        // Sequence loops play the tween again from the values it first started with.
        internal void Rewind()
        {
            completed = false;
            delayLeft = parms.delay;
            time = 0;
            loop = 0;
        }
    }

    public class Sequence
    {
        public int loops { get; set; } = 1;
        internal readonly UpdateType updateType;
        internal bool paused = true;
        readonly SequenceParms parms;
        readonly List<object> items = new List<object>();
        bool killed;
        int index, loop;
        float intervalTime;

        public Sequence() : this(new SequenceParms()) { }

        public Sequence(SequenceParms parms)
        {
            this.parms = parms;
            updateType = parms.updateType ?? HOTween.defUpdateType;
        }

        public void Append(Tweener tweener)
        {
            HOTween.tweens.Remove(tweener);
            tweener.owner = this;
            items.Add(tweener);
        }

        public void AppendInterval(float duration) { items.Add(duration); }

        public void Play()
        {
            if (killed) return;
            paused = false;
            if (!HOTween.sequences.Contains(this)) HOTween.sequences.Add(this);
        }

        public void Pause() { paused = true; }

        public void Kill()
        {
            killed = true;
            HOTween.sequences.Remove(this);
        }

        public void Clear()
        {
            foreach (Tweener tweener in items.OfType<Tweener>()) tweener.killed = true;
            items.Clear();
            index = 0;
            intervalTime = 0;
        }

        internal IEnumerable<Tweener> Live(object target)
        {
            return items.OfType<Tweener>().Where(t => ReferenceEquals(t.target, target) && !t.killed && !t.completed);
        }

        internal void Advance(float dt)
        {
            bool wrapped = false;
            while (!killed && !paused)
            {
                if (index >= items.Count)
                {
                    if (wrapped) return;
                    if (loops >= 0 && ++loop >= Math.Max(loops, 1))
                    {
                        Kill();
                        HOTween.Fire(parms.onComplete, null);
                        return;
                    }
                    wrapped = true;
                    index = 0;
                    items.ForEach(item => (item as Tweener)?.Rewind());
                    continue;
                }
                if (items[index] is Tweener tweener)
                {
                    float left = HOTween.Step(tweener, dt);
                    if (left < 0) return;
                    dt = left;
                }
                else
                {
                    intervalTime += dt;
                    if (intervalTime < (float)items[index]) return;
                    dt = intervalTime - (float)items[index];
                    intervalTime = 0;
                }
                index++;
            }
        }
    }

    // One tweened field or property of a target: float, int, Vector2, Vector3, Quaternion or Color.
    internal class PropTween
    {
        /// <summary>
        /// This stub tweens only these six types and logs an error for any other type. HOTween also
        /// has plugins for further types, such as strings and Rect.
        /// </summary>
        static readonly Type[] Supported = { typeof(float), typeof(int), typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color) };

        readonly FieldInfo field;
        readonly PropertyInfo property;
        readonly Type type;
        readonly string name;
        readonly object given;
        readonly bool relative;
        object from, to;

        PropTween(FieldInfo field, PropertyInfo property, string name, object given, bool relative)
        {
            this.field = field;
            this.property = property;
            type = field != null ? field.FieldType : property.PropertyType;
            this.name = name;
            this.given = given;
            this.relative = relative;
        }

        internal static PropTween Find(object target, string name, object end, bool relative)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target?.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, flags);
                FieldInfo field = property != null && property.CanRead && property.CanWrite ? null : t.GetField(name, flags);
                if (field != null || (property != null && property.CanRead && property.CanWrite))
                {
                    PropTween prop = new PropTween(field, field == null ? property : null, name, end, relative);
                    if (Array.IndexOf(Supported, prop.type) >= 0) return prop;
                    UnityEngine.Debug.LogError("HOTween: cannot tween '" + name + "' of type " + prop.type.Name);
                    return null;
                }
            }
            if (target != null) UnityEngine.Debug.LogError("HOTween: " + target.GetType().Name + " has no field or property '" + name + "'");
            return null;
        }

        internal void Start(object target)
        {
            from = field != null ? field.GetValue(target) : property.GetValue(target);
            object end = Convert(given);
            to = relative ? Add(from, end) : end;
        }

        internal void Apply(object target, float t)
        {
            object value = t == 1 ? to : t == 0 ? from : Lerp(from, to, t);
            if (field != null) field.SetValue(target, value);
            else property.SetValue(target, value);
        }

        // Incremental loops: the next loop starts where this one ended and moves by the same amount.
        internal void Shift()
        {
            if (from is Quaternion) return;
            object next = Lerp(from, to, 2);
            from = to;
            to = next;
        }

        object Convert(object value)
        {
            bool number = value is int || value is double || value is float;
            if (type == typeof(float) && number) return System.Convert.ToSingle(value);
            if (type == typeof(int) && number) return (int)Math.Round(System.Convert.ToDouble(value));
            if (type == typeof(Vector2) && value is Vector3 v3) return (Vector2)v3;
            if (type == typeof(Vector3) && value is Vector2 v2) return (Vector3)v2;
            if (type == typeof(Quaternion) && value is Vector3 euler) return Quaternion.Euler(euler);
            if (value == null || value.GetType() != type)
            {
                throw new ArgumentException("HOTween: '" + name + "' is " + type.Name + " but the end value is " + (value == null ? "null" : value.GetType().Name));
            }
            return value;
        }

        static object Add(object a, object b)
        {
            switch (a)
            {
                case float f: return f + (float)b;
                case int i: return i + (int)b;
                case Vector2 v: return v + (Vector2)b;
                case Vector3 v: return v + (Vector3)b;
                case Quaternion q: return q * (Quaternion)b;
                default: return (Color)a + (Color)b;
            }
        }

        // Unclamped, so overshooting eases (Back, Elastic) overshoot; Quaternion.Slerp clamps.
        static object Lerp(object a, object b, float t)
        {
            switch (a)
            {
                case float f: return f + ((float)b - f) * t;
                case int i: return (int)Math.Round(i + ((int)b - i) * t);
                case Vector2 v: return v + ((Vector2)b - v) * t;
                case Vector3 v: return v + ((Vector3)b - v) * t;
                case Quaternion q: return Quaternion.Slerp(q, (Quaternion)b, t);
                default: return (Color)a + ((Color)b - (Color)a) * t;
            }
        }
    }
}
