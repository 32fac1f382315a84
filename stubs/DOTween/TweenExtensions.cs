// Stand-in for DOTween's settings and control extensions (the DOTween plug-in is not on this machine): each returns the tween's own type.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : TweenBase
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        // overshoot: Back's overshoot, or Elastic's amplitude.
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : TweenBase
        {
            if (t != null && t.active) { t.ease = ease; t.overshoot = overshoot; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : TweenBase
        {
            if (t != null && t.active && t.sequenceParent == null) t.delay = delay;
            return t;
        }

        // -1 loops forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : TweenBase
        {
            if (t == null || !t.active) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : TweenBase
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }
    }

    // Safe on a null tween, as DOTween's own extensions.
    public static class TweenExtensions
    {
        // complete: jump to the end and fire OnComplete before killing.
        public static void Kill(this TweenBase t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.CompleteNow();
            t.DoKill();
        }

        public static bool IsPlaying(this TweenBase t) => t != null && t.active && !t.isComplete;
    }
}
