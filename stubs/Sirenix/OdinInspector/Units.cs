// Stand-in for Odin Inspector's Units enum: the units UnitAttribute names (only those the game uses).
namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Units of measure.
    /// </summary>
    public enum Units
    {
        Radian,
        Degree
    }
}
