// Stand-in for TextMesh Pro (TMPro): text components and input fields that hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public HorizontalAlignmentOptions horizontalAlignment { get; set; } = HorizontalAlignmentOptions.Left;

        public float alpha
        {
            get => color.a;
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public enum HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        private TMP_Text _textComponent;

        // An input field's text child, found in its children (a placeholder answers with a blank one).
        public TMP_Text textComponent
        {
            // TMP's getter only returns the assigned reference, so the child lookup happens only
            // in this stub.
            get => _textComponent ??= GetComponentInChildren<TextMeshProUGUI>();
            set => _textComponent = value;
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        // Device state that a driver or test sets: whether the field has the keyboard focus.
        public bool isFocused { get; set; }

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value)
                {
                    return;
                }
                _text = value;
                if (textComponent != null)
                {
                    textComponent.text = value;
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<OptionData> options { get; } = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => _value;
            set
            {
                var clamped = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (clamped != _value)
                {
                    _value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<OptionData> list)
        {
            options.AddRange(list);
        }

        public void AddOptions(List<string> list)
        {
            list.ForEach(s => options.Add(new OptionData(s)));
        }
    }

    public class TMP_Sprite
    {
        public int unicode;
        public string name;
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public List<TMP_Sprite> spriteInfoList = new List<TMP_Sprite>();

        public int GetSpriteIndexFromName(string name)
        {
            return spriteInfoList.FindIndex(s => s.name == name);
        }
    }

    public static class TMP_Settings
    {
        private static TMP_SpriteAsset _defaultSpriteAsset;

        public static TMP_SpriteAsset defaultSpriteAsset
        {
            get
            {
                // Makes an empty sprite asset on first use, where TMP takes the default from its
                // settings resource and may give null.
                if (_defaultSpriteAsset == null)
                {
                    _defaultSpriteAsset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
                }
                return _defaultSpriteAsset;
            }
        }
    }
}
