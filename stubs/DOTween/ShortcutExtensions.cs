// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): the DO* shortcuts on Transform, Light and Material the game
// calls, plus DOKill/DOPlay/DOPause on any Component or Material (tweens whose target is that object).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Component / Material: control by target
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOPause(this Component target) { return DOTween.Pause(target); }
        public static int DOPlay(this Component target) { return DOTween.Play(target); }
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }

        // ---- Light
        public static Tweener DOIntensity(this Light target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.intensity, x => target.intensity = x, endValue, duration);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return TweenFactory.Color(target, () => target.color, x => target.color = x, endValue, duration);
        }

        // ---- Material
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            // Unlike DOTween, which checks HasProperty and returns null when the material lacks
            // the property, this stub has no such check and tweens through GetColor/SetColor
            // regardless.
            return TweenFactory.Color(target, () => target.GetColor(property), x => target.SetColor(property, x), endValue, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            // This stub also skips the HasProperty check here, whereas DOTween returns null for a
            // missing float property.
            return TweenFactory.Float(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);
        }

        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return TweenFactory.Vector2(target, () => target.mainTextureOffset, x => target.mainTextureOffset = x, endValue, duration);
        }

        // ---- Transform: move
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector3(target, () => target.position, x => target.position = Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Float(target, () => target.position.y,
                y => { Vector3 p = target.position; p.y = Snap(y, snapping); target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Vector3(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Float(target, () => target.localPosition.x,
                x => { Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenFactory.Float(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return TweenFactory.Jump(target, false, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return TweenFactory.Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);
        }

        // ---- Transform: rotate
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenFactory.Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return TweenFactory.Rotate(target, true, endValue, duration, mode);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return TweenFactory.Quat(target, () => target.rotation, x => target.rotation = x, endValue, duration);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return TweenFactory.Quat(target, () => target.localRotation, x => target.localRotation = x, endValue, duration);
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            return TweenFactory.LookAt(target, towards, duration, axisConstraint);
        }

        // ---- Transform: scale
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenFactory.Vector3(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return TweenFactory.Float(target, () => target.localScale.x,
                x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        // ---- Transform: punch / shake (local position, local euler angles, local scale)
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return TweenFactory.Punch(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return TweenFactory.Punch(target, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return TweenFactory.Punch(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return TweenFactory.Shake(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), duration, strength, vibrato, randomness, false, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return TweenFactory.Shake(target, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), duration, strength, vibrato, randomness, false, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return TweenFactory.Shake(target, () => target.localScale, x => target.localScale = x, duration, strength, vibrato, randomness, false, fadeOut);
        }

        internal static float Snap(float v, bool snapping) { return snapping ? (float)System.Math.Round(v) : v; }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;
        }
    }
}
