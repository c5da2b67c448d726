/*
 * Tests loading resources by label. RegionDictionary moves between Ready and LoadingComplete as it
 * is repopulated and then remapped on RegionManager's frame. AddressableMap and
 * AddressableCollection load prefabs registered in the Addressables catalog under one or more
 * labels.
 */
using System.Linq;
using IXNOREN.Utils;
using IXNOREN.World;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static IXNOREN.Tests.GameContent;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The dictionaries' loading machinery: ResourceMapBase's status steps as the managers drive
    /// them each frame, and AddressableMap loading a label once.
    /// </summary>
    public sealed class UtilsResourceMapTests : EngineTest
    {
        [Fact]
        public void RegionDictionaryMapsItsLabelAndPopulatesAgainOnlyFromReady()
        {
            // Only Forest carries a RegionDescriptor, while Empty shares the label without one.
            GameObject forest = AddPrefab("Forest", "Regions");
            forest.AddComponent<RegionDescriptor>().Id = "Forest";
            AddPrefab("Empty", "Regions");
            RegionDictionary regions = StartGame().Regions.RegionDictionary;
            int readyEvents = 0;
            regions.OnResourceMapReady += _ => readyEvents++;

            Assert.Equal(ResourceMapStatus.Ready, regions.Status);
            // Lookups ignore case: the id Forest is found here as forest and later as FOREST.
            Assert.Same(forest, regions.GetPrefab("forest"));
            // The shipped regions beside the test's; the prefab without a descriptor is not loaded.
            int labelled = Addressables.LoadResourceLocationsAsync("Regions").Result.Count;
            Assert.Contains($"Info: Loaded {labelled - 1} resources from the following labels: Regions", Log.Messages);

            // From Ready, assigning mappings is refused while Populate starts over and drops them.
            // A second Populate is refused until the map is Ready again.
            Assert.False(regions.AssignMappings());
            Assert.True(regions.Populate());
            Assert.Equal(ResourceMapStatus.LoadingComplete, regions.Status);
            Assert.False(regions.Populate());
            Assert.Null(regions.GetPrefab("forest"));

            // RegionManager assigns the mappings on its next frame, once.
            EngineLoop.RunFrames(2);
            Assert.Equal(ResourceMapStatus.Ready, regions.Status);
            // Two frames run, yet the ready event fires only once.
            Assert.Equal(1, readyEvents);
            Assert.Same(forest, regions.GetPrefab("FOREST"));
        }

        [Fact]
        public void AddressableMapLoadsItsLabelOnceAndCompletesEmptyWithoutOne()
        {
            GameObject oak = EngineLoop.CreatePrefab("Oak"), pine = EngineLoop.CreatePrefab("Pine");
            Addressables.Catalog.Add("Trees/Oak.prefab", oak, "Trees");
            // Pine carries two labels, so it appears both in the Trees map and in the Evergreen
            // collection.
            Addressables.Catalog.Add("Trees/Pine.prefab", pine, "Trees", "Evergreen");
            Addressables.Catalog.Add("Rocks/Stone.prefab", EngineLoop.CreatePrefab("Stone"), "Rocks");
            var trees = new AddressableMap<GameObject>("Trees");
            int completions = 0;
            trees.OnAddressableMapLoadComplete += _ => completions++;
            Assert.Equal(AddressableLoadStatus.NotStarted, trees.Status);

            trees.Populate();
            // A Populate after completion raises no second completion.
            trees.Populate();

            Assert.Equal(AddressableLoadStatus.Complete, trees.Status);
            Assert.Equal(1, completions);
            // Keys are the catalog addresses, and Stone, labelled only Rocks, is left out.
            Assert.Equal(new[] { "Trees/Oak.prefab", "Trees/Pine.prefab" }, trees.ResourceMap.Keys.OrderBy(k => k));
            Assert.Same(pine, trees.ResourceMap["Trees/Pine.prefab"].Resource);

            var none = new AddressableMap<GameObject>("Caves");
            none.Populate();
            // A label that nothing carries still completes, with an empty map.
            Assert.Equal(AddressableLoadStatus.Complete, none.Status);
            Assert.Empty(none.ResourceMap);

            // The collection is ready once each of its labels' maps is.
            var collection = new AddressableCollection<GameObject>("Evergreen", "Rocks");
            collection.Populate();
            Assert.True(collection.Ready);
            Assert.Equal(new[] { "Pine", "Stone" }, collection.GetAllResources().Select(r => r.Resource.name).OrderBy(n => n));
        }
    }
}
