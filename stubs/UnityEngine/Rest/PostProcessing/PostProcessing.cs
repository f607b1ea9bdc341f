// Stand-in for the game engine (no engine runs here): the post-processing package's profile, effect settings, parameters and layer, as stores of values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class ParameterOverride<T>
    {
        /// <summary>
        /// The package's parameters also carry an overrideState flag that decides whether value
        /// applies. This stub keeps only value, so any value set here counts.
        /// </summary>
        public T value;
    }

    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class ColorParameter : ParameterOverride<Color> { }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();
    }

    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings { }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
        public ColorParameter color = new ColorParameter { value = Color.black };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        // A new effect is named after its type and starts enabled.
        public T AddSettings<T>() where T : PostProcessEffectSettings { return (T)AddSettings(typeof(T)); }

        public PostProcessEffectSettings AddSettings(Type type)
        {
            if (HasSettings(type))
                throw new InvalidOperationException("Effect already exists in the stack");
            var effect = (PostProcessEffectSettings)Activator.CreateInstance(type);
            effect.name = type.Name;
            effect.enabled.value = true;
            settings.Add(effect);
            return effect;
        }

        public bool HasSettings(Type type)
        {
            foreach (var setting in settings)
                if (setting.GetType() == type)
                    return true;
            return false;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var setting in settings)
                if (setting is T found)
                    return found;
            return null;
        }
    }

    [RequireComponent(typeof(Camera))]
    public sealed class PostProcessLayer : MonoBehaviour
    {
        /// <summary>
        /// The package also offers subpixel-morphological and temporal modes, which are absent
        /// here.
        /// </summary>
        public enum Antialiasing { None, FastApproximateAntialiasing }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}
