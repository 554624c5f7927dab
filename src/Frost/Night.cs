/*
 * Adds a night tint to the Post Processing Stack, built the same way as Frost. Night holds a
 * strength, a tint color and an optional mask texture. NightRenderer forwards these to the hidden
 * night shader and blits one fullscreen pass after the stack. The pass is skipped while the effect
 * is disabled or NightValue is 0.01 or less.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Frost
{
    [Serializable]
    [PostProcess(typeof(NightRenderer), PostProcessEvent.AfterStack, "Custom/Night", true)]
    public sealed class Night : PostProcessEffectSettings
    {
        [Range(0f, 1f), Tooltip("Night power.")] public FloatParameter NightValue = new FloatParameter {value = 0f};
	
        [Tooltip("Night Color.")] 
        public ColorParameter NightColor = new ColorParameter {value = Color.black};
        
        public TextureParameter MaskTexture = new TextureParameter { value = null };
	
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value && NightValue.value > 0.01f;
        }
    }

    public sealed class NightRenderer : PostProcessEffectRenderer<Night>
    {
        private readonly int _nightValueParam = Shader.PropertyToID("_NightValue");
        private readonly int _nightBaseColorParam = Shader.PropertyToID("_NightColor");
        private readonly int _maskTexParam = Shader.PropertyToID("_MaskTex");

        public Shader Shader;
	
        public override void Init()
        {
            base.Init();
            
            Shader = Shader.Find("Hidden/Custom/Night");
        }

        public override void Render(PostProcessRenderContext context)
        {
            // Looks the shader up by name on each call; the Shader field set in Init is not read
            // here.
            var sheet = context.propertySheets.Get(Shader.Find("Hidden/Custom/Night"));

            // With no mask assigned, this call sets no _MaskTex value.
            if (settings.MaskTexture.value != null)
            {
                sheet.properties.SetTexture(_maskTexParam, settings.MaskTexture.value);
            }
            
            // The strength is clamped to 0 to 1, matching the inspector range.
            sheet.properties.SetFloat(_nightValueParam, Mathf.Clamp01(settings.NightValue));
            sheet.properties.SetColor(_nightBaseColorParam, settings.NightColor);

            // The trailing true clears the destination before the fullscreen triangle is drawn.
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0, true);
        }
    }
}
