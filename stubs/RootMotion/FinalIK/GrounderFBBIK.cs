// Stand-in for Final IK's GrounderFBBIK: foot grounding for a FullBodyBipedIK.
namespace RootMotion.FinalIK
{
    /// <summary>
    /// The grounder and the FullBodyBipedIK it drives.
    /// </summary>
    public class GrounderFBBIK : Grounder
    {
        public FullBodyBipedIK ik;
    }
}
