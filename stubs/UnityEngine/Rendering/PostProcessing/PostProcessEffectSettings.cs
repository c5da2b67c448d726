// Stand-in for the Post Processing stack's PostProcessEffectSettings: the base of an effect's
// settings, with its enabled state.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// An effect's settings; it renders when enabled and supported (plain here: nothing renders).
    /// </summary>
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public BoolParameter enabled = new BoolParameter();

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context) => enabled.value;
    }
}
