// Stands in for the Unity engine's UI package and for TextMeshPro (not their code): the widgets
// hold their values, and the console shows a text or a value when it changes.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float maxValue = 1f;
        [SerializeField]
        float current;

        public float value
        {
            get => current;
            set
            {
                if (current != value)
                    Engine.Print(gameObject, $"{value}");
                current = value;
            }
        }
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Text : Behaviour
    {
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        [SerializeField]
        string current;

        public string text
        {
            get => current;
            set
            {
                if (current != value)
                    Engine.Print(gameObject, value);
                current = value;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}
