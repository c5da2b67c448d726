/*
 * Wind settings saved as a direction vector plus speed and strength floats.
 */
using IXNOREN.Utils;

namespace IXNOREN.SaveLoad
{
    public sealed class WindControllerSection : ISaveSection
    {
        public SerializableVector2 WindDirection;
        public float WindSpeed;
        public float WindStrength;
    }
}
