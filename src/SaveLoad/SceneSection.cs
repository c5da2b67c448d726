/*
 * Save data for one scene: its id and its world section.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class SceneSection : ISaveSection
    {
        public string Id;

        public ArdaSection Arda;
    }
}
