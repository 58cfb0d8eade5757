// Stand-in for the Unity engine: UI components, text, images and events (state holders that remember what was set).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// This stub ignores rect and pivot and keeps only the texture, unlike Unity, which uses
        /// them to set the sprite's area and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool maskable { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// Setting isOn only stores the value in this stub, while Unity's Toggle also fires
        /// onValueChanged when the value changes.
        /// </summary>
        public bool isOn { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners as the scene wires them; a clone keeps them.</summary>
    [Serializable]
    public class UnityEventBase<TAction> where TAction : Delegate
    {
        [SerializeField] protected List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) => listeners.Add(call);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
                call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in listeners.ToArray())
                call(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : Behaviour { }
}

namespace TMPro
{
    using UnityEngine;

    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;
        public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
        {
            this.topLeft = topLeft;
            this.topRight = topRight;
            this.bottomLeft = bottomLeft;
            this.bottomRight = bottomRight;
        }
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = string.Empty;
        public VertexGradient colorGradient { get; set; }
        /// <summary>A fixed advance per character stands in for the font.</summary>
        public float preferredWidth => (text ?? string.Empty).Length * 30f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The host types into the focused field; onEndEdit fires with the new text.</summary>
    public class TMP_InputField : Behaviour
    {
        public static TMP_InputField focused { get; private set; }
        public string text { get; set; } = string.Empty;
        public UnityEngine.Events.UnityEvent<string> onEndEdit = new UnityEngine.Events.UnityEvent<string>();

        public void ActivateInputField() => focused = this;

        public void DeactivateInputField()
        {
            if (focused == this)
                focused = null;
        }

        /// <summary>What typing a line and pressing Return does.</summary>
        public void Submit(string value)
        {
            text = value;
            onEndEdit.Invoke(value);
        }
    }
}
