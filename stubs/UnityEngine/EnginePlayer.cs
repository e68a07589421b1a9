// Stand-in for the engine's player (UnityEngine): not the real engine; it loads the first scene and runs its frames.
using System;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        public const int DEFAULT_FRAMES = 300;

        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_FRAMES;
            LoadFirstScene();
            EngineLoop.Run(frames);
            Console.WriteLine("Ran " + Time.frameCount + " frames" + (EngineLoop.QuitRequested ? " (quit)" : ""));
            return 0;
        }

        // The first scene holds the menu camera and the game manager, in that order.
        public static void LoadFirstScene()
        {
            new GameObject("MenuCamera").AddComponent<Camera>();
            new GameObject("GameManager").AddComponent<Manager.GameManager>();
        }
    }
}
