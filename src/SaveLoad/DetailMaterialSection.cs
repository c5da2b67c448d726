/*
 * An empty save section that holds no data, only its ISaveSection type.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class DetailMaterialSection : ISaveSection
    {
    }
}
