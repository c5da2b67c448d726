// Stand-in for UnityEngine's HumanBodyBones: the humanoid bones the game asks an Animator for (values as the engine's).
namespace UnityEngine
{
    public enum HumanBodyBones
    {
        LeftUpperLeg = 1,
        RightUpperLeg = 2,
        LeftLowerLeg = 3,
        RightLowerLeg = 4,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Neck = 9,
        Head = 10,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftLowerArm = 15,
        RightLowerArm = 16,
        LeftHand = 17,
        RightHand = 18,
        UpperChest = 54
    }
}
