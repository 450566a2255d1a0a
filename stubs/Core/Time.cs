// Stand-in for the engine's clocks: each frame advances unscaled time by a fixed step and scaled
// time by that step times timeScale; fixed updates step through scaled time.
namespace UnityEngine {
    public static class Time {
        internal static float timeInternal, fixedTimeInternal;
        static float scaledDelta, frameDelta;
        static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float time { get { return inFixedStep ? fixedTimeInternal : timeInternal; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }

        internal static void BeginFrame(float dt) {
            frameDelta = dt;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            scaledDelta = dt * timeScale;
            timeInternal += scaledDelta;
        }

        internal static void BeginFixedStep() {
            fixedTimeInternal += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() { inFixedStep = false; }
    }
}
