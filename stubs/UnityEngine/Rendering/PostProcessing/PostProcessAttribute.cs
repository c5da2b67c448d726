// Stand-in for the Post Processing stack's PostProcessAttribute: ties an effect's settings to its
// renderer, injection point and menu entry.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Marks a PostProcessEffectSettings class with its renderer type, event, menu item, and
    /// whether it shows in the Scene view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;
        public readonly bool allowInSceneView;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer;
            this.eventType = eventType;
            this.menuItem = menuItem;
            this.allowInSceneView = allowInSceneView;
        }
    }
}
