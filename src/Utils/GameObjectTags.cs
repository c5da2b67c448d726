/*
 * Unity GameObject tag strings; each value must match a tag defined in the project.
 */
namespace IXNOREN.Utils
{
    public static class GameObjectTags
    {
        public const string Player = "Player";
        public const string ExclusionArea = "ExclusionArea";
        public const string CameraAttachPoint = "CameraAttachPoint";
    }
}
