// Stand-in for Final IK's IKEffector: a target and the weights with which an end bone is pulled to it.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Effector settings, as set.
    /// </summary>
    public class IKEffector
    {
        public Transform target;
        public float positionWeight;
        public float rotationWeight;
    }
}
