/*
 * Indexes character rig bones from Root at 0 through spine, head, arms, pelvis and legs, with None
 * at -1 outside every valid index.
 */
namespace IXNOREN.Animation
{
    public enum RigKey
    {
        None = -1,
        Root = 0,
        SpineLower = 1,
        SpineMiddle = 2,
        SpineUpper = 3,

        Head = 4,
    
        UpperArmRight = 5,
        ForearmRight = 6,
        HandRight = 7,

        UpperArmLeft = 8,
        ForearmLeft = 9,
        HandLeft = 10,

        Pelvis = 11,
        UpperLegRight = 12,
        LowerLegRight = 13,
        FootRight = 14,

        UpperLegLeft = 15,
        LowerLegLeft = 16,
        FootLeft = 17,

        /// <summary>
        /// The Ext2 and Ext3 legs repeat the right-then-left upper leg, lower leg, foot order in
        /// blocks of three.
        /// </summary>
        UpperLegRightExt2 = 18,
        LowerLegRightExt2 = 19,
        FootRightExt2 = 20,

        UpperLegLeftExt2 = 21,
        LowerLegLeftExt2 = 22,
        FootLeftExt2 = 23,

        UpperLegRightExt3 = 24,
        LowerLegRightExt3 = 25,
        FootRightExt3 = 26,

        UpperLegLeftExt3 = 27,
        LowerLegLeftExt3 = 28,
        FootLeftExt3 = 29,
    }
}
