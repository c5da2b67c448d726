/*
 * Save and load hooks for one section type T, a class implementing ISaveSection with a
 * parameterless constructor.
 */
namespace IXNOREN.SaveLoad
{
    public interface ISaveable<T> where T : class, ISaveSection, new()
    {
        public void OnSave(T saveSection, int slot, string sceneId, SaveAction saveAction);
        public void OnLoad(T saveSection, int slot, string sceneId);
    }
}
