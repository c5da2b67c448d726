// Stand-in for Final IK's IKMappingLimb: maps a solved limb back onto its bones with a weight.
namespace RootMotion.FinalIK
{
    /// <summary>
    /// Mapping weight, as set.
    /// </summary>
    public class IKMappingLimb
    {
        public float weight;
    }
}
