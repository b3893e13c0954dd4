// Part of the plain stand-in for the Unity engine (see UnityEngine.cs): its UI and scene types.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host registers a builder for each scene name; the scene files are not written.
        public static readonly Dictionary<string, Action> builders = new();
        public static void LoadScene(string name) => Engine.loading = name;
    }
}
