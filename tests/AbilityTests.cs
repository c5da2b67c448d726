/*
 * Starts the game and checks the shipped abilities: the load log naming both Abilities labels, a
 * single id, and the Dash descriptor's name, set and cooldown.
 */
using IXNOREN.Abilities;
using Xunit;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The abilities dictionary on the shipped content: the abilities under the Abilities_* labels.
    /// </summary>
    public sealed class AbilityTests : EngineTest
    {
        [Fact]
        public void TheAbilitiesDictionaryLoadsTheShippedAbilitiesUnderTheirLabels()
        {
            AbilityDictionary abilities = StartGame().Abilities.AbilityDictionary;

            Assert.Contains("Info: Loaded 1 resources from the following labels: Abilities_Unknown, Abilities_Basic", Log.Messages);
            Assert.Equal(new[] { "dash" }, abilities.GetAllIds());
            // The only listed id is lower-case, while this lookup uses the capitalised name.
            AbilityDescriptor dash = abilities.GetDescriptor("Dash");
            Assert.Equal(("Dash", AbilitySet.Basic, 5f), (dash.Name, dash.Set, dash.Cooldown));
        }
    }
}
