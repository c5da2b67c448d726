/*
 * Owns the terrain layer dictionary as a system manager. Initialize starts population, Update
 * polls each frame and calls AssignMappings while loading reports complete, and Shutdown unloads
 * everything. IsReady follows the dictionary's Ready flag.
 */
namespace IXNOREN.World
{
    public sealed class TerrainLayerManager : IXNORENBehaviour, ISystemManager
    {
        public TerrainLayerDictionary LayerDictionary { get; } = new TerrainLayerDictionary();
        public TerrainTextures TerrainTextures;

        public bool IsReady { get { return LayerDictionary?.Ready ?? false; } }

        public bool Initialize()
        {
            LayerDictionary.Populate();
            return true;
        }

        public void PostInitialize()
        {

        }

        public bool Shutdown()
        {
            LayerDictionary.UnloadAll();
            return true;
        }

        private void Update()
        {
            if (LayerDictionary.Status == IXNOREN.Utils.ResourceMapStatus.LoadingComplete)
            {
                LayerDictionary.AssignMappings();
            }
        }
    }
}
