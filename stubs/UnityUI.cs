// Stand-in for Unity's events, UI and scene loading (UnityEngine.Events, UnityEngine.UI,
// UnityEngine.SceneManagement) and TextMeshPro (TMPro), which no registry serves: buttons that call
// their listeners, texts that hold what they show, and scenes built by the builders the start
// registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();

        // The start's part: the code that builds scene index as the Unity scene would hold it.
        public static void Register(int index, Action build) => builders[index] = build;

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.TryGetValue(sceneBuildIndex, out Action build))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it is not in the build settings.");
                return;
            }
            Engine.Unload();
            build();
            Engine.StartPending();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
