/*
 * Load pipeline stages, listed from NotStarted through disk, scene, entity, navigation and world
 * generation steps to Finished.
 */
using UnityEngine;

namespace IXNOREN.SaveLoad
{
    public enum LoadStageType
    {
        NotStarted,
        LoadContentsFromDisk,
        LoadScene,
        UpdateScene,
        LoadEntities,
        WaitForEntitiesLoaded,
        GenerateNavigation,
        StartWorldGeneration,
        GenerateWorld,
        SaveData,
        ThreadSync,
        Finished
    }
}
