/*
 * Covers loading the mod and the lobby before a heist starts: the pack check, the entry marker,
 * what starting the lobby changes and what cancelling restores, the menu rows, and the teleport on
 * Ready. Rows count from 0 in the order Approach, Outfit when the model has one, Weapon Loadout,
 * Halloween, Ready, which is why Select(4) reaches Ready for freemode models.
 */
using System.Linq;
using GTA;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class LoadAndLobbyTests
    {
        [Fact]
        public void Load_runs_with_every_pack_and_names_the_missing_one()
        {
            var game = new Game();
            game.Play("tick");
            Assert.Contains(game.Lines, l => l.Contains("blip added: \"Belle's Diamond Casino Heist\""));
            Assert.True(Sim.State.Streamed.ContainsKey("ipl:hei_dlc_casino_door"));

            // A missing mpheist3 pack gives one error naming it, and the entry blip is never
            // added.
            var missing = new Game(1, "mpheist3");
            missing.Play("tick 5");
            string error = Assert.Single(missing.Lines, l => l.Contains("error:"));
            Assert.Contains("DLC pack 'mpheist3' is not present", error);
            Assert.DoesNotContain(missing.Lines, l => l.Contains("blip added"));
        }
    
        [Fact]
        public void Entry_point_shows_the_marker_and_starts_the_lobby_posed_and_saved()
        {
            var game = new Game();
            // From far off the marker is drawn but the start prompt is not offered.
            game.Play("goto 923.5 200 80.1", "tick 2");
            Assert.True(game.Printed("is now available"));
            Assert.True(game.Printed("marker: shown type 1 at 923.5 47.4 80.1"));
            Assert.False(game.Printed("to start Belle's Diamond Casino Heist"));

            // Starting the lobby as the female freemode model removes the entry blip, hides HUD
            // and radar, shows one script camera, moves the player, takes control and weapons away
            // and sets the bag component.
            game.Play("goto 923.5 47.4 80.1", "model mp_f_freemode_01", "tick", "press Context", "tick 3");
            Assert.True(game.Printed("blip removed: \"Belle's Diamond Casino Heist\""));
            Assert.True(Sim.State.HudHidden && Sim.State.RadarHidden);
            Assert.True(Sim.State.ScriptCamsRendering);
            Assert.Single(Sim.State.Cameras);
            Assert.Equal(new GTA.Math.Vector3(931.43f, 42.50f, 81.1f).ToString(), game.Player.Position.ToString());
            Assert.False(Sim.State.Player.controlOn);
            Assert.Equal(WeaponHash.Unarmed, game.Player.Weapons.current);
            Assert.Equal(82, game.Player.components[5].drawable);
            Assert.True(game.Printed("menu: > Approach: < Rappel (Silent & Sneaky) >"));
            Assert.True(game.Printed("menu:   Outfit: <"));
        }

        [Fact]
        public void Other_models_get_the_PillBox_bag_and_no_outfit_row()
        {
            var game = Game.InLobby("player_zero");
            // Other models get the PillBox bag variant, and only component 5 is touched.
            Assert.Equal(BillsyLiamGTA.Common.SHVDN.BagManager.BagVariantTypes.PillBox,
                BillsyLiamGTA.Common.SHVDN.BagManager.GetBagVariantTypeFromPed(game.Player));
            Assert.DoesNotContain(game.Player.components.Keys, c => c != 5);
            Assert.False(game.Printed("Outfit: <"));
        }

        [Fact]
        public void Cancel_undoes_the_start_and_the_blip_returns()
        {
            var game = Game.InLobby();
            // Moving the Outfit row right dresses the player, which Cancel then undoes along with
            // the position, camera, HUD and fade.
            game.Select(1, right: 1);
            Assert.True(game.Printed("player: outfit"));
            game.Play("press FrontendCancel", "tick");
            Assert.DoesNotContain(game.Player.components.Values, c => c.drawable != 0);
            Assert.Equal("923.5 47.4 80.1", game.Player.Position.ToString());
            Assert.Empty(Sim.State.Cameras);
            Assert.False(Sim.State.HudHidden);
            Assert.True(GTA.UI.Screen.IsFadedIn);
            Assert.True(Sim.State.Player.controlOn);
            game.Play("tick");
            // The entry blip comes back one tick later, so it has been added twice.
            Assert.Equal(2, game.Lines.Count(l => l.Contains("blip added: \"Belle's Diamond Casino Heist\"")));
        }

        [Fact]
        public void Halloween_row_flips_its_text_and_the_loadout_row_its_description()
        {
            var game = Game.InLobby();
            // Two steps right on the loadout row reach Guns Blazing, whose description lists its
            // weapons.
            game.Select(2, right: 2);
            Assert.True(game.Printed("> Weapon Loadout: < Guns Blazing > - Weapon Loadout: ~n~- SMG~n~- Pump Shotgun~n~- Molotov (10x)"));
            // One row down is the Halloween toggle; each accept flips its text between Disable and
            // Enable.
            game.Select(1).Play("press FrontendAccept", "tick");
            Assert.True(game.Printed("menu: > Disable Halloween Mode"));
            game.Play("press FrontendAccept", "tick");
            Assert.Contains("> Enable Halloween Mode", game.Lines.Last(l => l.Contains("Halloween Mode")));
        }

        [Fact]
        public void Ready_gives_the_loadout_and_moves_the_player_frozen_to_the_approach()
        {
            var game = Game.InLobby();
            // Celebrity (approach 4) with the default loadout gives a suppressed Pistol and
            // MicroSMG plus the stun gun and freezes the player at its start.
            game.Select(0, right: 4).Select(4).Play("press FrontendAccept", "tick");
            Assert.True(game.Printed("menu: closed"));
            Assert.True(game.Printed("loading: Initializing Heist Finale"));
            Assert.True(game.Printed("weapon component COMPONENT_AT_PI_SUPP_02 on Pistol"));
            Assert.True(game.Printed("weapon component COMPONENT_AT_AR_SUPP_02 on MicroSMG"));
            Assert.Equal(new[] { WeaponHash.StunGunMultiplayer, WeaponHash.Pistol, WeaponHash.MicroSMG }, game.Player.Weapons.ammo.Keys.ToArray());
            Assert.Contains(AudioFlags.LoadMPData, Sim.State.AudioFlags);
            Assert.Equal("2504.4 -257.2 -39.1", game.Player.Position.ToString());
            Assert.True(game.Player.IsPositionFrozen);
        }

        [Fact]
        public void Random_draws_one_of_the_five_approaches()
        {
            var starts = new[] { "2572.9 -253.4 -64.7", "2488.3 -267.4 -70.6", "2479.3 -273.9 -58", "2497.7 -312.8 -69.9", "2504.4 -257.2 -39.1" };
            // Random over seeds 1 to 12 must always land on one of the five approach starts; the
            // test does not require all five to appear.
            for (int seed = 1; seed <= 12; seed++)
            {
                var game = Game.InLobby(seed: seed);
                game.Select(0, right: 5).Select(4).Play("press FrontendAccept", "tick");
                Assert.Contains(game.Player.Position.ToString(), starts);
            }
        }
    }
}
