/*
 * Abstract base for world generation modules, giving each a context, a zone, a name, a tick delay
 * and four lifecycle hooks to implement.
 */
namespace IXNOREN.World
{
    public abstract class WGModuleBase : IXNORENBehaviour
    {
        public WorldGenerationContext Context { get; set; }
        public WorldZoneGenerator Zone { get; set; }
        public int TicksRemainingBeforeRun = 0;

        public abstract string Name { get; }

        public virtual int TicksBeforeRun => 0;
        
        public abstract void Setup();
        public abstract void Generate();
        public abstract void Apply();
        public abstract void TearDown();
    }
}
