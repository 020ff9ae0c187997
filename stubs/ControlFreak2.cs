// Stand-in for ControlFreak2's input (CF2Input), which can't be had here: the host (example/,
// tests) holds the axes and presses the buttons that the game scripts read.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, int> pressedInFrame = new Dictionary<string, int>();

        public static float GetAxis(string name) => axes.GetValueOrDefault(name);

        // True only in the frame the button went down.
        public static bool GetButtonDown(string name) => pressedInFrame.GetValueOrDefault(name, -1) == Time.frameCount;

        public static void SetAxis(string name, float value) => axes[name] = value;

        // The press lands in the next frame played.
        public static void PressButton(string name) => pressedInFrame[name] = Time.frameCount + 1;
    }
}
