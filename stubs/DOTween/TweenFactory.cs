// Stand-in for DOTween's value plug-ins (float, Vector2, Vector3, Color, rotations, jump, shake, punch): builds the
// startup/apply closures of a Tweener. Start values are read when the tween starts (after its delay), as in DOTween.
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenFactory
    {
        // Generic "from start to end" value tween; ops: lerp (unclamped), add, sub, magnitude.
        static T Value<T, V>(T t, object target, Func<V> get, Action<V> set, V end, float duration,
            Func<V, V, float, V> lerp, Func<V, V, V> add, Func<V, V, V> sub, Func<V, float> magnitude) where T : Tweener
        {
            V s = default(V), e = end;
            t.target = target;
            t.duration = duration;
            t.startup = () =>
            {
                if (target is UnityEngine.Object o && o == null) return false;
                s = get();
                e = t.isRelative ? add(s, end) : end;
                return true;
            };
            t.apply = f => set(lerp(s, e, f));
            t.distance = () => magnitude(sub(e, s));
            t.increment = () => { V d = sub(e, s); s = add(s, d); e = add(e, d); };
            return t;
        }

        internal static T FloatTween<T>(T t, Func<float> get, Action<float> set, float end, float duration, object target = null) where T : Tweener
        {
            return Value(t, target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b, (a, b) => a - b, a => a);
        }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return FloatTween(new BasicTweener(), get, set, end, duration, target);
        }

        internal static Tweener Vector2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration)
        {
            return Value(new BasicTweener(), target, get, set, end, duration,
                (a, b, f) => new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f),
                (a, b) => new Vector2(a.x + b.x, a.y + b.y),
                (a, b) => new Vector2(a.x - b.x, a.y - b.y),
                a => (float)Math.Sqrt(a.x * a.x + a.y * a.y));
        }

        internal static Tweener Vector3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return Value(new BasicTweener(), target, get, set, end, duration, Lerp3, Add3, Sub3, Mag3);
        }

        internal static Tweener Color(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return Value(new BasicTweener(), target, get, set, end, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a),
                (a, b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a),
                a => (float)Math.Sqrt(a.r * a.r + a.g * a.g + a.b * a.b + a.a * a.a));
        }

        static Vector3 Lerp3(Vector3 a, Vector3 b, float f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        static Vector3 Add3(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Sub3(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        static Vector3 Scale3(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        static float Mag3(Vector3 a) => (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z);

        // Euler rotation (DOTween's QuaternionPlugin): Fast takes the shortest way per axis, FastBeyond360 the full
        // difference, the *AxisAdd modes add the end value. The start is the current rotation's euler angles.
        internal static Tweener Rotate(Transform target, bool local, Vector3 endEuler, float duration, RotateMode mode)
        {
            return EulerTween(target, () => local ? target.localRotation : target.rotation,
                q => { if (local) target.localRotation = q; else target.rotation = q; }, () => endEuler, duration, mode);
        }

        internal static Tweener EulerTween(object target, Func<Quaternion> get, Action<Quaternion> set, Func<Vector3> endEuler, float duration, RotateMode mode)
        {
            var t = new BasicTweener();
            Vector3 s = default(Vector3), change = default(Vector3);
            Quaternion sq = default(Quaternion);
            t.target = target;
            t.duration = duration;
            t.startup = () =>
            {
                if (target is UnityEngine.Object o && o == null) return false;
                sq = get();
                s = sq.eulerAngles;
                Vector3 ev = endEuler();
                if (t.isRelative || mode == RotateMode.FastBeyond360) change = t.isRelative ? ev : Sub3(ev, s);
                else if (mode == RotateMode.Fast)
                {
                    ev = new Vector3(ev.x % 360, ev.y % 360, ev.z % 360);
                    Vector3 c = Sub3(ev, s);
                    change = new Vector3(Shortest(c.x), Shortest(c.y), Shortest(c.z));
                }
                else change = ev;
                return true;
            };
            t.apply = f =>
            {
                if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360) set(Quaternion.Euler(Add3(s, Scale3(change, f))));
                else if (mode == RotateMode.LocalAxisAdd) set(Mul(sq, Quaternion.Euler(Scale3(change, f))));
                else set(Mul(Quaternion.Euler(Scale3(change, f)), sq));
            };
            t.distance = () => Mag3(change);
            t.increment = () => { s = Add3(s, change); sq = Quaternion.Euler(s); };
            return t;
        }

        static float Shortest(float c)
        {
            float abs = c > 0 ? c : -c;
            if (abs > 180) return c > 0 ? -(360 - abs) : 360 - abs;
            return c;
        }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // Pure quaternion tween (DORotateQuaternion): unclamped slerp from the start rotation.
        internal static Tweener Quat(object target, Func<Quaternion> get, Action<Quaternion> set, Quaternion end, float duration)
        {
            var t = new BasicTweener();
            Quaternion s = default(Quaternion);
            t.target = target;
            t.duration = duration;
            t.startup = () =>
            {
                if (target is UnityEngine.Object o && o == null) return false;
                s = get();
                return true;
            };
            t.apply = f => set(Slerp(s, end, f));
            t.distance = () => Angle(s, end);
            return t;
        }

        static Quaternion Slerp(Quaternion a, Quaternion b, float f)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = 1;
            if (dot < 0) { dot = -dot; sign = -1; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - f; wb = f; }
            else
            {
                double th = Math.Acos(dot), sn = Math.Sin(th);
                wa = Math.Sin((1 - f) * th) / sn;
                wb = Math.Sin(f * th) / sn;
            }
            wb *= sign;
            var q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            double len = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (len > 0) q = new Quaternion((float)(q.x / len), (float)(q.y / len), (float)(q.z / len), (float)(q.w / len));
            return q;
        }

        static float Angle(Quaternion a, Quaternion b)
        {
            double dot = Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
            return (float)(Math.Acos(Math.Min(1.0, dot)) * 2 * 180 / Math.PI);
        }

        // DOLookAt: at startup the end rotation looks from the transform to the point (axis constraint zeroes one axis
        // of the direction), then it rotates the Fast way.
        internal static Tweener LookAt(Transform target, Vector3 towards, float duration, AxisConstraint axis)
        {
            return EulerTween(target, () => target.rotation, q => target.rotation = q, () =>
            {
                Vector3 d = Sub3(towards, target.position);
                if (axis == AxisConstraint.X) d.x = 0;
                else if (axis == AxisConstraint.Y) d.y = 0;
                else if (axis == AxisConstraint.Z) d.z = 0;
                if (d.x == 0 && d.y == 0 && d.z == 0) return target.rotation.eulerAngles;
                return Quaternion.LookRotation(d).eulerAngles;
            }, duration, RotateMode.Fast);
        }

        // DOJump: a Sequence (DOTween's default OutQuad ease) holding one linear tween that moves x/z straight to the end
        // and y along numJumps OutQuad arcs of jumpPower plus the height change.
        internal static Sequence Jump(Transform target, bool local, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            var t = new BasicTweener();
            Vector3 s = default(Vector3);
            t.target = target;
            t.duration = duration;
            t.easeType = Ease.Linear;
            t.startup = () =>
            {
                if (target == null) return false;
                s = local ? target.localPosition : target.position;
                return true;
            };
            t.apply = f =>
            {
                float seg = f * numJumps * 2;
                int k = (int)seg;
                float u = seg - k;
                if (k >= numJumps * 2) { k = numJumps * 2 - 1; u = 1; }
                float arc = EaseManager.Evaluate(Ease.OutQuad, (k & 1) == 0 ? u : 1 - u);
                Vector3 p = new Vector3(s.x + (end.x - s.x) * f,
                    s.y + jumpPower * arc + (end.y - s.y) * EaseManager.Evaluate(Ease.OutQuad, f),
                    s.z + (end.z - s.z) * f);
                if (snapping) p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                if (local) target.localPosition = p; else target.position = p;
            };
            Sequence seq = DOTween.Sequence().Append(t).SetEase(Ease.OutQuad);
            seq.target = target;
            return seq;
        }

        // Piecewise tween through offsets added to the start value (shake/punch); each segment uses the tween's ease.
        static Tweener Segments(object target, Func<Vector3> get, Action<Vector3> set, Vector3[] tos, float[] durations, float duration)
        {
            var t = new BasicTweener();
            Vector3 s = default(Vector3);
            t.target = target;
            t.duration = duration;
            t.rawTime = true;
            t.startup = () =>
            {
                if (target is UnityEngine.Object o && o == null) return false;
                s = get();
                return true;
            };
            t.apply = f =>
            {
                float time = f * duration, acc = 0;
                Vector3 from = default(Vector3), to = tos[tos.Length - 1];
                float segF = 1;
                for (int i = 0; i < tos.Length; i++)
                {
                    if (time <= acc + durations[i] || i == tos.Length - 1)
                    {
                        from = i == 0 ? default(Vector3) : tos[i - 1];
                        to = tos[i];
                        segF = durations[i] > 0 ? Math.Min(1, Math.Max(0, (time - acc) / durations[i])) : 1;
                        break;
                    }
                    acc += durations[i];
                }
                float e = EaseManager.Evaluate(t.easeType, segF);
                set(Add3(s, Lerp3(from, to, e)));
            };
            return t;
        }

        static float[] SegmentDurations(int count, float duration, bool growing)
        {
            var d = new float[count];
            float sum = 0;
            for (int i = 0; i < count; i++)
            {
                d[i] = growing ? duration * ((i + 1) / (float)count) : duration / count;
                sum += d[i];
            }
            for (int i = 0; i < count; i++) d[i] = sum > 0 ? d[i] * duration / sum : 0;
            return d;
        }

        // DOTween.Shake: vibrato*duration random offsets (UnityEngine.Random) of decreasing strength, back to the start.
        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, float duration, float strength, int vibrato, float randomness, bool ignoreZ, bool fadeOut)
        {
            int n = (int)(vibrato * duration);
            if (n < 2) n = 2;
            float decay = strength / n;
            float[] durations = SegmentDurations(n, duration, fadeOut);
            var tos = new Vector3[n];
            float ang = UnityEngine.Random.Range(0f, 360f);
            float mag = strength;
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0) ang = ang - 180 + UnityEngine.Random.Range(-randomness, randomness);
                double rad = ang * Math.PI / 180;
                Vector3 v = new Vector3((float)(mag * Math.Cos(rad)), (float)(mag * Math.Sin(rad)), 0);
                if (!ignoreZ)
                {
                    // rotate around the up axis by a random angle (Quaternion.AngleAxis(r, Vector3.up) * v)
                    double r = UnityEngine.Random.Range(-randomness, randomness) * Math.PI / 180;
                    v = new Vector3((float)(v.x * Math.Cos(r) + v.z * Math.Sin(r)), v.y, (float)(-v.x * Math.Sin(r) + v.z * Math.Cos(r)));
                }
                tos[i] = v;
                if (fadeOut) mag -= decay;
            }
            tos[n - 1] = default(Vector3);
            return Segments(target, get, set, tos, durations, duration);
        }

        // DOTween.Punch: offsets alternating along the direction with decreasing size (elasticity on the way back).
        internal static Tweener Punch(object target, Func<Vector3> get, Action<Vector3> set, Vector3 direction, float duration, int vibrato, float elasticity)
        {
            if (elasticity > 1) elasticity = 1; else if (elasticity < 0) elasticity = 0;
            float power = Mag3(direction);
            int n = (int)(vibrato * duration);
            if (n < 2) n = 2;
            float decay = power / n;
            float[] durations = SegmentDurations(n, duration, true);
            var tos = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                if (i == 0) tos[i] = direction;
                else if (i % 2 != 0) tos[i] = Scale3(ClampMagnitude(direction, power * elasticity), -1);
                else tos[i] = ClampMagnitude(direction, power);
                power -= decay;
            }
            tos[n - 1] = default(Vector3);
            return Segments(target, get, set, tos, durations, duration);
        }

        static Vector3 ClampMagnitude(Vector3 v, float max)
        {
            float m = Mag3(v);
            if (max < 0) max = 0;
            return m > max && m > 0 ? Scale3(v, max / m) : v;
        }
    }
}
