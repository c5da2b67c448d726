// Stand-in for the Post Processing stack's PostProcessEffectRenderer<T>: the base of an effect's
// renderer; plain, the stack never calls it here.
namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Renders an effect from its settings.
    /// </summary>
    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        public abstract void Render(PostProcessRenderContext context);
    }
}
