// Stand-in engine: the touch feed the host and the tests write; Input and the Fingers stand-in read it.
namespace UnityEngine.StandIn
{
    public static class Pointer
    {
        public static void Down(Vector2 screen, int finger = 0)
        {
            Input.Finger f = Input.Get(finger, true);
            f.target = f.position = f.previous = screen;
            f.down = true;
        }
        public static void Move(Vector2 screen, int finger = 0)
        {
            Input.Finger f = Input.Get(finger, false);
            if (f != null) f.target = screen;
        }
        public static void Up(int finger = 0)
        {
            Input.Finger f = Input.Get(finger, false);
            if (f != null) f.up = true;
        }

        // Presses at a screen point for a few frames and releases, as a finger's tap.
        public static void Tap(Vector2 screen, int holdFrames = 3)
        {
            Down(screen);
            Engine.Step(holdFrames);
            Up();
            Engine.Step(2);
        }

        // Presses, moves in steps to the end point, and releases.
        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            Down(from);
            Engine.Step(2);
            for (int i = 1; i <= steps; i++) { Move(from + (to - from) * (i / (float)steps)); Engine.Step(); }
            Up();
            Engine.Step(2);
        }
    }
}
