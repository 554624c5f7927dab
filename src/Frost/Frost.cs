/*
 * Adds a frost overlay to the Post Processing Stack. Frost holds the tunable settings, and the
 * stack builds FrostRenderer through the PostProcess attribute. FrostRenderer pushes the textures
 * and values into the hidden frost shader and blits one fullscreen pass after the stack. The pass
 * is skipped while the effect is disabled or FrostAmount is 0.01 or less. Render remaps
 * FrostAmount into the MinFrost to MaxFrost range before handing it to the shader as the blend
 * amount.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Frost
{
    /// <summary>
    /// Registered under the menu path Custom/Frost to run after the stack; the final true allows it
    /// in the scene view.
    /// </summary>
    [Serializable]
    [PostProcess(typeof(FrostRenderer), PostProcessEvent.AfterStack, "Custom/Frost", true)]
    public sealed class Frost : PostProcessEffectSettings
    {
        [Range(0f, 1f), Tooltip("Distortion.")] public FloatParameter Distortion = new FloatParameter {value = 0.1f};
        /// <summary>
        /// Render raises any value below 1 up to 1 before sending it to the shader.
        /// </summary>
        [Range(1f, 10f), Tooltip("EdgeSharpness.")] public FloatParameter EdgeSharpness = new FloatParameter {value = 1};
	
        /// <summary>
        /// At 0.01 or below, IsEnabledAndSupported turns the whole effect off.
        /// </summary>
        [Range(0f, 1f), Tooltip("Frost effect intensity.")]
        public FloatParameter FrostAmount = new FloatParameter {value = 0f};

        /// <summary>
        /// Sent to the shader's _BumpMap slot; unset by default.
        /// </summary>
        public TextureParameter FrostNormals = new TextureParameter {value = null};

        /// <summary>
        /// Sent to the shader as _BlendTex, the texture that gets blended in.
        /// </summary>
        public TextureParameter FrostTexture = new TextureParameter {value = null};

        /// <summary>
        /// MinFrost and MaxFrost bound the range that FrostAmount is remapped into.
        /// </summary>
        [Range(0f, 1f), Tooltip("MaxFrost.")] public FloatParameter MaxFrost = new FloatParameter {value = 1f};

        [Range(0f, 1f), Tooltip("MinFrost.")] public FloatParameter MinFrost = new FloatParameter {value = 0f};

        [Range(0f, 1f), Tooltip("Seethroughness.")] public FloatParameter Seethroughness = new FloatParameter {value = 0.2f};

        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value && FrostAmount.value > 0.01f;
        }
    }

    public sealed class FrostRenderer : PostProcessEffectRenderer<Frost>
    {
        /// <summary>
        /// Property IDs are resolved once per renderer, so Render does no string lookups per frame.
        /// </summary>
        private readonly int _blendAmountParam = Shader.PropertyToID("_BlendAmount");
        private readonly int _blendTex = Shader.PropertyToID("_BlendTex");
        private readonly int _bumpMap = Shader.PropertyToID("_BumpMap");
        private readonly int _distortion = Shader.PropertyToID("_Distortion");
        private readonly int _edgeSharpness = Shader.PropertyToID("_EdgeSharpness");
        private readonly int _seeThroughness = Shader.PropertyToID("_SeeThroughness");

        public Shader Shader;

        public override void Init()
        {
            base.Init();
            
            // Resolves the shader by name once; Render requests a property sheet for it on every
            // call.
            Shader = Shader.Find("Hidden/Custom/Frost");
        }

        public override void Render(PostProcessRenderContext context)
        {
            var sheet = context.propertySheets.Get(Shader);
	
            sheet.properties.SetTexture(_blendTex, settings.FrostTexture);
            sheet.properties.SetTexture(_bumpMap, settings.FrostNormals);
            
            var edgeSharpness = Mathf.Max(1f, settings.EdgeSharpness);
            sheet.properties.SetFloat(_edgeSharpness, edgeSharpness);
            sheet.properties.SetFloat(_seeThroughness, settings.Seethroughness);
            sheet.properties.SetFloat(_distortion, settings.Distortion);
            
            // Example: FrostAmount 0.5, MinFrost 0.2, MaxFrost 1 gives 0.5 * 0.8 + 0.2 = 0.6; the
            // outer clamp keeps the result within 0 to 1.
            var blendAmount = Mathf.Clamp01(Mathf.Clamp01(settings.FrostAmount) * (settings.MaxFrost - settings.MinFrost) + settings.MinFrost);
            sheet.properties.SetFloat(_blendAmountParam, blendAmount);
            
            // Draws pass 0 from source to destination as one fullscreen triangle.
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
        }
    }
}
