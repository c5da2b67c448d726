/*
 * Effect prefab kinds: a landing puff, an item sparkle and water splash rings.
 */
namespace IXNOREN.General.Rendering
{
    public enum EffectPrefabType
    {
        None,
        PuffParticleLanding,
        ItemSparkleParticle,
        FootstepSplashRing,
        SwimmingSplashRIng
    }
}
