using System.Linq;
using PeakSuite.Core;
using PeakSuite.Features.StaminaNumbers;
using TMPro;
using Xunit;
using STATUS = CharacterAfflictions.STATUSTYPE;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class StaminaNumbersTests(Game game)
{
    private string Label(string name) =>
        game.Gui.bar.transform.parent.GetComponentsInChildren<TextMeshProUGUI>(true).Single(l => l.name == name).text;

    /// <summary>Gives the scout the values (poison last added 0.5 s ago), runs <paramref name="check"/>, then puts everything back.</summary>
    private void WithValues(System.Action check)
    {
        var data = game.Scout.data;
        var afflictions = game.Scout.refs.afflictions;
        int places = StaminaNumbersFeature.DecimalPlaces.Value;
        float rate = afflictions.poisonReductionPerSecond;
        (float stamina, float extra) = (data.currentStamina, data.extraStamina);
        try
        {
            StaminaNumbersFeature.DecimalPlaces.Value = 1;
            data.currentStamina = 0.5f;
            data.extraStamina = 0f;
            data.petrifyAmount = 50f;
            afflictions.SetStatus(STATUS.Injury, 0.256f);
            afflictions.poisonReductionPerSecond = 0.1f;
            afflictions.AddStatus(STATUS.Poison, 0.3f);
            Game.Run(0.5f);
            check();
        }
        finally
        {
            StaminaNumbersFeature.DecimalPlaces.Value = places;
            afflictions.poisonReductionPerSecond = rate;
            afflictions.ClearAllStatus(false);
            (data.currentStamina, data.extraStamina) = (stamina, extra);
            data.petrifyAmount = 0f;
            Game.Run(0.1f);
        }
    }

    [Fact]
    public void OwnBarShowsStaminaAfflictionsAndTheWearOffCountdown()
    {
        WithValues(() =>
        {
            Assert.Equal("50.0", Label("PeakSuite_Stamina"));
            Assert.Equal("", Label("PeakSuite_ExtraStamina"));
            Assert.Equal("25.6", Label("PeakSuite_Injury"));
            Assert.Equal("50.0", Label("PeakSuite_Petrify"));
            Assert.Equal("30.0 <size=72%>0:05</size>", Label("PeakSuite_Poison"));
        });
    }

    [Fact]
    public void CountdownOnlyForTheLocalScoutAndLabelsEmptyWhenHiddenOrDisabled()
    {
        var feature = Plugin.Features.OfType<StaminaNumbersFeature>().Single();
        WithValues(() =>
        {
            var other = Game.NewScout("Observed");
            try
            {
                other.refs.afflictions.poisonReductionPerSecond = 0.1f;
                other.refs.afflictions.AddStatus(STATUS.Poison, 0.3f);
                Character.observedCharacter = other;
                Game.Run(0.1f);
                Assert.Equal("30.0", Label("PeakSuite_Poison"));
            }
            finally
            {
                Character.observedCharacter = game.Scout;
                UnityEngine.Object.DestroyImmediate(other.gameObject);
            }

            StaminaNumbersFeature.ShowAfflictions.Value = false;
            Game.Run(0.1f);
            StaminaNumbersFeature.ShowAfflictions.Value = true;
            Assert.Equal("50.0", Label("PeakSuite_Stamina"));
            Assert.Equal("", Label("PeakSuite_Injury"));
            Assert.Equal("", Label("PeakSuite_Poison"));

            feature.Enabled.Value = false;
            Game.Run(0.1f);
            feature.Enabled.Value = true;
            Assert.Equal("", Label("PeakSuite_Stamina"));
            Assert.Equal("", Label("PeakSuite_Petrify"));
        });
    }
}
