/*
 * Billboard capture stages: setup, four-sided albedo and normal passes, texture saving, object
 * creation and teardown.
 */
namespace IXNOREN.General.Rendering
{
    public enum BillboardCaptureState
    {
        Idle,
        Setup,
        AlbedoFront,
        AlbedoBack,
        AlbedoRight,
        AlbedoLeft,
        NormalFront,
        NormalBack,
        NormalRight,
        NormalLeft,
        SaveTextures,
        CreateObject,
        TearDown,
    }
}
