// Stand-in for the Unity engine: events, UI widgets, TextMeshPro text, input callbacks, scene
// loading and the audio namespace.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>
    /// The value is kept between 0 and maxValue.
    /// </summary>
    public class Slider : Behaviour
    {
        float max = 1, current;

        public RectTransform fillRect;

        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Math.Clamp(value, 0, Math.Max(0, max)); }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : UnityEngine.Behaviour
    {
        public int value;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            public CallbackContext(bool performed) => this.performed = performed;

            public bool performed { get; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>
    /// Scenes are the builders a host registered; a load takes effect at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };
        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Host.RequestLoad(Host.SceneIndex(sceneName));
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Only here so that the scripts' using of UnityEngine.Audio resolves.
    /// </summary>
    public class AudioMixer : Object { }
}
