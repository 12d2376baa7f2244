// The start, as the Unity player does it: this is the engine's part and no more. It builds the
// first scene, then runs the frame loop in real time until the game quits, taking typed lines as
// the touch screen's taps between frames.
using System;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const int cFrameMilliseconds = 16;

        public static int Main(string[] args)
        {
            var touchInput = new TouchInput(Console.In, Console.Out);
            FirstScene.Load();

            while (!PlayerLoop.IsQuitting)
            {
                PlayerLoop.RunFrame();
                touchInput.ProcessPending();
                Thread.Sleep(cFrameMilliseconds);
            }

            return 0;
        }
    }
}
