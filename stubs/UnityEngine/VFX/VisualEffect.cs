// Stand-in for the Visual Effect Graph's VisualEffect component: plain, it simulates and draws
// nothing, so none of its systems is ever awake.
namespace UnityEngine.VFX
{
    /// <summary>
    /// A visual effect that runs no particle systems here.
    /// </summary>
    public class VisualEffect : Behaviour
    {
        /// <summary>
        /// Whether any system of the effect is awake: never, as no system runs here.
        /// </summary>
        public bool HasAnySystemAwake() => false;
    }
}
