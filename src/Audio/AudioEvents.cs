/*
 * Holds no members or state; AudioManager creates one instance and exposes it as Events.
 */
namespace IXNOREN.Audio
{
    public sealed class AudioEvents
    {
        public AudioEvents()
        {
        }
    }
}
