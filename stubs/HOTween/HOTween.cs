// Stand-in for the HOTween tweening plug-in and the waypoint system's PathManager and
// MessageOptions, written from how the zombies use them: a path tween moves its transform along
// the points on each frame of the engine stand-in.
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear }
    public enum PathType { Curved }
    public enum Axis { None }

    public class TweenParms
    {
        internal string property = "position";
        internal PlugVector3Path path;
        internal bool paused, speedBased;
        public TweenParms Prop(string propertyName, PlugVector3Path plugin) { property = propertyName; path = plugin; return this; }
        /// <summary>
        /// Ignored, so a finished tween stays in the list. HOTween kills a tween on completion when
        /// AutoKill is true.
        /// </summary>
        public TweenParms AutoKill(bool active) { return this; }
        public TweenParms Pause(bool pause) { paused = pause; return this; }
        /// <summary>
        /// Ignored, so the path plays once. HOTween repeats the tween the given number of times.
        /// </summary>
        public TweenParms Loops(int loops) { return this; }
        public TweenParms SpeedBased() { speedBased = true; return this; }
        public TweenParms Ease(EaseType easeType) { return this; }
    }

    public class Tweener
    {
        internal Transform target;
        readonly TweenParms parms;
        readonly float speedOrDuration;
        int from, to;
        float travelled;
        internal bool killed, complete;
        public float timeScale = 1f;
        public bool isPaused { get; private set; }

        internal Tweener(Transform target, float speedOrDuration, TweenParms parms)
        {
            this.target = target;
            this.speedOrDuration = speedOrDuration;
            this.parms = parms;
            isPaused = parms.paused;
            from = 0;
            to = parms.path.points.Length - 1;
        }

        Vector3[] Points { get { return parms.path.points; } }

        float Length(int a, int b)
        {
            float length = 0;
            for (int i = a; i < b; i++) length += Vector3.Distance(Points[i], Points[i + 1]);
            return length;
        }

        /// <summary>Plays only from waypoint `from` (-1: the start) to waypoint `to` (-1: the end).</summary>
        public Tweener UsePartialPath(int from, int to)
        {
            this.from = from < 0 ? 0 : from;
            this.to = to < 0 ? Points.Length - 1 : to;
            travelled = 0;
            complete = false;
            Place(Points[this.from]);
            return this;
        }

        public void Play() { isPaused = false; }
        public void Pause() { isPaused = true; }
        public void Kill() { killed = true; HOTween.tweens.Remove(this); }
        public CustomYieldInstruction WaitForCompletion() { return new Completion(this); }

        class Completion : CustomYieldInstruction
        {
            readonly Tweener tween;
            public Completion(Tweener tween) { this.tween = tween; }
            // A tween killed before its end never completes.
            public override bool keepWaiting { get { return !tween.complete; } }
        }

        void Place(Vector3 point)
        {
            if (target == null) return;
            if (parms.property == "localPosition") target.localPosition = point; else target.position = point;
        }

        internal void Step(float deltaTime)
        {
            if (isPaused || complete || killed || target == null) return;
            float full = Length(0, Points.Length - 1);
            float speed = parms.speedBased ? speedOrDuration : (speedOrDuration > 0 ? full / speedOrDuration : full);
            travelled += speed * timeScale * deltaTime;
            float left = travelled;
            for (int i = from; i < to; i++)
            {
                float segment = Vector3.Distance(Points[i], Points[i + 1]);
                if (left <= segment)
                {
                    // Moves in straight lines between points, while HOTween's Curved path type
                    // follows a curve through them.
                    Place(Vector3.Lerp(Points[i], Points[i + 1], segment == 0 ? 1 : left / segment));
                    if (parms.path.orient) target.LookAt(Points[i + 1]);
                    return;
                }
                left -= segment;
            }
            Place(Points[to]);
            complete = true;
        }
    }

    public static class HOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static Runner runner;

        class Runner : MonoBehaviour
        {
            void Update() { foreach (Tweener t in tweens.ToList()) t.Step(Time.deltaTime); }
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (runner == null)
            {
                tweens.Clear();
                GameObject go = new GameObject("HOTween");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            // The target must be a Transform here. HOTween tweens the named property of any
            // object.
            Tweener tween = new Tweener((Transform)target, duration, parms);
            tweens.Add(tween);
            return tween;
        }

        static List<Tweener> Of(object target) { return tweens.Where(t => ReferenceEquals(t.target, target)).ToList(); }
        public static int Kill(object target) { List<Tweener> list = Of(target); list.ForEach(t => t.Kill()); return list.Count; }
        public static int Pause(object target) { List<Tweener> list = Of(target); list.ForEach(t => t.Pause()); return list.Count; }
        public static int Play(object target) { List<Tweener> list = Of(target); list.ForEach(t => t.Play()); return list.Count; }
        public static bool IsTweening(object target) { return Of(target).Any(t => !t.isPaused && !t.complete); }
    }
}

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path
    {
        internal Vector3[] points;
        internal bool orient;
        /// <summary>
        /// isRelative and pathType are ignored, and the points are copied as given. HOTween with
        /// isRelative treats the points as offsets from the target's starting position.
        /// </summary>
        public PlugVector3Path(Vector3[] path, bool isRelative, PathType pathType) { points = path.ToArray(); }
        public PlugVector3Path OrientToPath(float lookAhead, Axis lockRotationAxis) { orient = true; return this; }
        public PlugVector3Path LockPosition(Axis lockPositionAxis) { return this; }
        public PlugVector3Path ClosePath(bool close) { if (close) points = points.Concat(points.Take(1)).ToArray(); return this; }
    }
}

/// <summary>The waypoint system's path: its waypoints in order.</summary>
public class PathManager : MonoBehaviour
{
    public Transform[] waypoints = new Transform[0];
}

[System.Serializable]
public class MessageOptions
{
    public enum ValueType { None, Object, Text, Numeric, Vector2, Vector3 }
    public List<string> message = new List<string>();
    public List<ValueType> type = new List<ValueType>();
    public List<Object> obj = new List<Object>();
    public List<string> text = new List<string>();
    public List<float> num = new List<float>();
    public List<Vector2> vect2 = new List<Vector2>();
    public List<Vector3> vect3 = new List<Vector3>();
}
