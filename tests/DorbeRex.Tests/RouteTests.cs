/*
 * Plays each heist route end to end against the simulated game. Each test readies the lobby with
 * an approach number, then alternates scripted commands such as goto, press and wait with expected
 * subtitle, help, sound and blip lines. Door, player and prop state is checked at the steps where
 * the route changes it. The last test calls the mod's tunnel-door method directly to check how its
 * return value and the door states change between a first and a second call.
 */
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class RouteTests
    {
        [Fact]
        public void Celebrity_goes_down_through_the_keycards_and_the_mantrap_to_the_vault_cutscene()
        {
            // Approach 4 starts at the basement stairs, so the first lines expected are the
            // basement subtitle and the stairs blip.
            var game = Game.InLobby().Ready(4);
            game.Expect("subtitle: Go to the ~y~basement.", "blip added: \"Stairs\"");
            game.Play("goto 2475 -262 -70.6");
            game.Expect("blip removed: \"Stairs\"");
            game.Keycard("FrontendCancel");
            game.Expect("help: Press ~INPUT_CONTEXT~ to get in position");
            // No doors exist before the keycard swipe; after it there are exactly four, all in
            // state 0, which the asserts after the accept press check.
            Assert.Empty(Sim.State.Doors);
            Assert.True(Sim.State.Player.controlOn);
            game.Play("press Context");
            game.Expect("To back out press ~INPUT_FRONTEND_CANCEL~.");
            game.Play("press FrontendAccept");
            game.Expect("sound: Keycard_Success", "subtitle: Enter the ~y~mantrap.");
            Assert.All(Sim.State.Doors.Values, d => Assert.Equal(0, d.state));
            Assert.Equal(4, Sim.State.Doors.Count);
            game.Play("goto 2440 -250 -71");
            game.Expect("subtitle: Go through the mantrap.");
            game.Play("goto 2427.48 -246.97 -71");
            game.Expect("subtitle: Go to the ~y~vault door.");
            Assert.Empty(BillsyLiamGTA.Common.SHVDN.Ped.EnemyHandler.ToList());
            game.Play("goto 2504.97 -238.31 -70.18");
            game.Expect("subtitle: Wait for ~b~Belle ~w~to reach the ~y~vault.");
            // Belle's walk to the vault takes game time, so the checkpoint sound is awaited for up
            // to 11,000 ms instead of being expected at once; by then all four doors are back in
            // state 1.
            Assert.True(game.WaitFor("sound: CHECKPOINT_PERFECT", 11000));
            Assert.All(Sim.State.Doors.Values, d => Assert.Equal(1, d.state));
            game.Expect("cutscene: started HS3F_MUL_VLT", "subtitle: Grab the ~g~loot.");
            // The vault door must stay frozen in place once the cutscene has started.
            Assert.True(game.Field<GTA.Prop>("VaultDoor").IsPositionFrozen);
        }

        [Fact]
        public void Main_Entrance_passes_through_the_staff_lobby_to_the_basement()
        {
            var game = Game.InLobby().Ready(2);
            game.Expect("subtitle: Go to the ~y~staff lobby.", "marker: shown type 1 at 2525.8 -251.87 -61.29");
            game.Play("goto 2525.8 -251.87 -61.29");
            // Reaching the staff lobby marker fades out for 500 ms, moves the player to a nearby
            // point and fades back in for 500 ms, and player control must be back on afterwards.
            game.Expect("sound: CHECKPOINT_PERFECT", "fade: out over 500 ms", "player: moved to 2525.79 -255.57 -60.33", "fade: in over 500 ms");
            Assert.True(Sim.State.Player.controlOn);
            game.Expect("subtitle: Go to the ~y~basement.");
            game.Play("goto 2475 -262 -70.6");
            // On this route, reaching the basement leads to the keypad subtitle, where the
            // approach-4 test instead got a keycard prompt.
            game.Expect("subtitle: Go to one of the ~g~keypads.");
        }

        [Fact]
        public void Sewer_plants_both_charges_and_detonates_only_outside_the_blast_radius()
        {
            var game = Game.InLobby().Ready(3);
            game.Expect("subtitle: Go to one of the ~g~keypads.");
            game.Keycard();
            game.Expect("subtitle: Enter the ~y~mantrap.");
            game.Play("goto 2427.48 -246.97 -71");
            game.Expect("subtitle: Go through the mantrap.");
            game.Play("goto 2504.97 -238.31 -70.18");
            // The helper is asked to try detonating from inside the blast radius before the
            // outside attempt; the vault door ends up hidden, which the last assert checks.
            game.PlantAndDetonate(tryInsideFirst: true);
            Assert.Equal(82, game.Player.components[5].drawable);
            Assert.False(game.Field<GTA.Prop>("VaultDoor").IsVisible);
        }

        [Fact]
        public void Tunnel_doors_report_set_only_once_all_four_are_registered()
        {
            var game = new Game();
            var mod = game.Driver.Script<ModProcess>();
            // The first call registers four doors in state 1 and returns false; the second call
            // finds all four registered, sets them to the given state 0 and returns true.
            Assert.False(mod.SetMantrapTunnelDoors(0));
            Assert.Equal(4, Sim.State.Doors.Count);
            Assert.All(Sim.State.Doors.Values, d => Assert.Equal(1, d.state));
            Assert.True(mod.SetMantrapTunnelDoors(0));
            Assert.All(Sim.State.Doors.Values, d => Assert.Equal(0, d.state));
        }
    }
}
