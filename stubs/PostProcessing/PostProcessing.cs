// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings that hold their values; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
    }

    public struct RenderTargetIdentifier
    {
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent
    {
        AfterStack = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PostProcessAttribute : Attribute
    {
        /// <summary>
        /// The arguments are dropped here; Post Processing v2 keeps them as fields of the
        /// attribute.
        /// </summary>
        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
        }
    }

    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;

        public static implicit operator T(ParameterOverride<T> prop)
        {
            return prop.value;
        }
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color>
    {
    }

    [Serializable]
    public sealed class TextureParameter : ParameterOverride<Texture>
    {
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter { value = true };

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var setting in settings)
            {
                if (setting is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
        public float weight = 1f;
    }

    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }

        public virtual void Init()
        {
        }

        public abstract void Render(PostProcessRenderContext context);
    }

    public sealed class PostProcessRenderContext
    {
        public CommandBuffer command { get; set; }

        public RenderTargetIdentifier source { get; set; }

        public RenderTargetIdentifier destination { get; set; }

        public PropertySheetFactory propertySheets { get; } = new PropertySheetFactory();
    }

    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> _sheets = new Dictionary<Shader, PropertySheet>();

        public PropertySheet Get(Shader shader)
        {
            if (!_sheets.TryGetValue(shader, out var sheet))
            {
                _sheets[shader] = sheet = new PropertySheet();
            }
            return sheet;
        }
    }

    public sealed class PropertySheet
    {
        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public static class RuntimeUtilities
    {
        /// <summary>
        /// This stub draws nothing; in Post Processing v2 this blits source to destination through
        /// the sheet's material and the given pass.
        /// </summary>
        public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
        {
        }
    }
}
