/*
 * Tests the campfire rest feature. Sprinting within a lit campfire's 10 m radius must cost no
 * stamina, while walking, climbing, an unlit fire, being out of range or turning FreeSprint off
 * must still cost the normal amount. A further test checks that turning NoHunger off blocks only
 * the campfire buff. Fire builds the lit campfire each test uses. Each test's finally block turns
 * both toggles back on, restores full stamina and destroys the fire, because the same Game
 * instance is shared across the collection.
 */
using PeakSuite.Features.CampfireRest;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace PeakSuite.Tests;

[Collection("Game")]
public sealed class CampfireRestTests(Game game)
{
    [Fact]
    public void SprintingNearALitCampfireSpendsNoStamina()
    {
        // The fire is placed 5 m along x from the scout's centre, well inside the 10 m radius that
        // Fire sets.
        Campfire fire = Fire(game.Scout.Center + new Vector3(5f, 0f, 0f));
        // Holding Shift and W keeps the scout sprinting forward for the whole 0.5 s run; stamina
        // must stay at exactly 1 even though isSprinting is true.
        Keyboard.current.SetKey(Key.LeftShift, true);
        Keyboard.current.SetKey(Key.W, true);
        try
        {
            Game.Run(0.5f);

            Assert.True(game.Scout.data.isSprinting);
            Assert.Equal(1f, game.Scout.data.currentStamina);
        }
        finally
        {
            Keyboard.current.SetKey(Key.LeftShift, false);
            Keyboard.current.SetKey(Key.W, false);
            // The fire is destroyed and a frame is run before stamina is reset, so no later frame
            // still sees the fire.
            Object.DestroyImmediate(fire.gameObject);
            Game.Frame();
            game.Scout.data.currentStamina = 1f;
        }
    }

    [Fact]
    public void NotSprintingClimbingUnlitOutOfRangeOrFreeSprintOffCostStamina()
    {
        CharacterData data = game.Scout.data;
        Campfire fire = Fire(game.Scout.Center + new Vector3(5f, 0f, 0f));
        try
        {
            // Spend starts each case at full stamina and spends 0.1, so 0.9 means the cost was
            // charged and 1 means it was waived; the comparison is to 4 decimal places because 1 −
            // 0.1 in float need not equal 0.9 exactly.
            Assert.Equal(0.9f, Spend(sprinting: false), 4);

            // Each condition is switched on for one Spend and then switched back at once, so every
            // case differs from the free-sprint setup in one way only.
            data.isClimbingAnything = true;
            Assert.Equal(0.9f, Spend(sprinting: true), 4);
            data.isClimbingAnything = false;

            fire.Lit = false;
            Assert.Equal(0.9f, Spend(sprinting: true), 4);
            fire.Lit = true;

            // At 15 m the fire is outside its 10 m radius; it is then put back at 5 m for the
            // cases that follow.
            fire.transform.position = game.Scout.Center + new Vector3(15f, 0f, 0f);
            Assert.Equal(0.9f, Spend(sprinting: true), 4);
            fire.transform.position = game.Scout.Center + new Vector3(5f, 0f, 0f);

            CampfireRestFeature.FreeSprint.Value = false;
            Assert.Equal(0.9f, Spend(sprinting: true), 4);
            // With FreeSprint back on and every other condition restored, the same sprinting spend
            // costs nothing; this is the control case for the other four.
            CampfireRestFeature.FreeSprint.Value = true;
            Assert.Equal(1f, Spend(sprinting: true), 4);
        }
        finally
        {
            CampfireRestFeature.FreeSprint.Value = true;
            data.isClimbingAnything = false;
            data.isSprinting = false;
            data.currentStamina = 1f;
            Object.DestroyImmediate(fire.gameObject);
        }

        // UseStamina must return true in every case, including the ones where no stamina is taken.
        float Spend(bool sprinting)
        {
            data.currentStamina = 1f;
            data.isSprinting = sprinting;
            Assert.True(game.Scout.UseStamina(0.1f));
            return data.currentStamina;
        }
    }

    [Fact]
    public void NoHungerOffWithholdsOnlyTheCampfireBuff()
    {
        // With NoHunger off, the campfire buff is dropped while another affliction added after it
        // is kept, so only the campfire buff is held back.
        var afflictions = game.Scout.refs.afflictions;
        var other = new Peak.Afflictions.Affliction_Numb();
        try
        {
            CampfireRestFeature.NoHunger.Value = false;
            afflictions.AddAffliction(Campfire.s_CampfireBuff);
            afflictions.AddAffliction(other);
            Assert.DoesNotContain(Campfire.s_CampfireBuff, afflictions.afflictionList);
            Assert.Contains(other, afflictions.afflictionList);

            // Once NoHunger is on again, the same buff object is accepted.
            CampfireRestFeature.NoHunger.Value = true;
            afflictions.AddAffliction(Campfire.s_CampfireBuff);
            Assert.Contains(Campfire.s_CampfireBuff, afflictions.afflictionList);
        }
        finally
        {
            CampfireRestFeature.NoHunger.Value = true;
            // Both afflictions are taken straight out of afflictionList, so cleanup does not
            // depend on the toggle being honoured.
            afflictions.afflictionList.Remove(Campfire.s_CampfireBuff);
            afflictions.afflictionList.Remove(other);
        }
    }

    /// <summary>
    /// Builds a new lit Campfire at the given world position with a morale boost radius of 10 m;
    /// the caller must destroy its GameObject.
    /// </summary>
    private static Campfire Fire(Vector3 position)
    {
        var fire = new GameObject("Campfire").AddComponent<Campfire>();
        fire.transform.position = position;
        fire.moraleBoostRadius = 10f;
        fire.Lit = true;
        return fire;
    }
}
