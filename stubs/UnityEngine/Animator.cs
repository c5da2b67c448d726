// Stand-in for UnityEngine's Animator: animates nothing. No humanoid avatar maps bones here, so no bone
// transform is found.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>The transform mapped to a humanoid bone: null, as no avatar is mapped.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return null;
        }
    }
}
