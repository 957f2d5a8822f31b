/*
 * Plays the end of a heist through the Game helpers: an unseen Celebrity escape with delivery and
 * payout, an alerted Main Entrance escape held up by a blackout, and a quit inside the vault.
 * Expect matches printed lines in order by substring, while Printed searches the whole log.
 */
using System.Linq;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using GTA;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class EscapeTests
    {
        /// <summary>
        /// Goto commands for the staff-lobby exit and the buyer's drop-off.
        /// </summary>
        private const string Exit = "goto 2549.1 -269.45 -59.7", Buyer = "goto -594.14 5299 69.23";

        [Fact]
        public void Celebrity_escapes_unseen_delivers_once_the_cops_are_lost_and_is_paid_90_percent_truncated()
        {
            var game = Game.InLobby();
            game.CelebrityInVault().LootAndLeave();
            game.Play(Exit);
            game.Expect("sound: CHECKPOINT_PERFECT");
            // Printed rather than Expect, so this line needs no order and does not move the
            // cursor.
            Assert.True(game.Printed("wanted: fake level 5"));
            game.Expect("marker: gone",
                "fade: out over 500 ms",
                "cutscene: started HS3F_ALL_ESC_B",
                "player: moved to 981.67 21.92 80.99",
                "subtitle: Lose the Cops.");
            // After the cutscene the fake level has become a real five-star level.
            Assert.Equal(5, Sim.State.Player.Wanted.WantedLevel);
            Assert.Equal(0, Sim.State.FakeWantedLevel);
            Assert.True(Sim.State.Player.controlOn);
            // Set through reflection so the payout is known: 90% of 12,345 is 11,110.5, truncated
            // to 11,110.
            game.Field<NumberTimerBar>("TakeTimerBar").Value = 12345;
            // Being at the buyer while still wanted must not bring up the delivery.
            game.Play(Buyer, "tick 30");
            Assert.False(game.Printed("Deliver the ~g~loot"));
            game.Play("wanted 0");
            game.Expect("sound: CHECKPOINT_PERFECT",
                "cutscene: started HS3F_ALL_DRP3",
                "celebration: HEIST PASSED",
                "celebration: ACTUAL TAKE $12,345",
                "celebration: 90% CUT OF TAKE $11,110",
                "celebration: TOTAL CASH EARNED $11,110",
                "money: 0 -> 11110");
            game.Play("tick");
            // Added twice: at load and again after the heist.
            Assert.Equal(2, game.Lines.Count(l => l.Contains("blip added: \"Belle's Diamond Casino Heist\"")));
            game.Play("goto 923.5 47.4 80.1");
            game.Expect("help: Press ~INPUT_CONTEXT~ to start Belle's Diamond Casino Heist.");
            game.Play("press Context", "tick 3");
            game.Expect("menu: > Approach:");
        }

        [Fact]
        public void Main_Entrance_waits_out_a_blackout_at_the_exit_and_escapes_alerted_with_five_stars()
        {
            var game = Game.InLobby().Ready(2);
            game.Expect("subtitle: Go to the ~y~staff lobby.");
            game.Play("goto 2525.8 -251.87 -61.29");
            game.Expect("subtitle: Go to the ~y~basement.");
            game.Play("goto 2475 -262 -70.6");
            game.Keycard();
            game.Expect("subtitle: Enter the ~y~mantrap.");
            game.Play("goto 2427.48 -246.97 -71");
            game.Expect("subtitle: Go to the ~y~vault door.");
            game.Play("goto 2504.97 -238.31 -70.18");
            game.PlantAndDetonate().LootAndLeave();
            Prop box = game.Field<Prop>("PowerBox");
            // Stands at the start offset of the fuse-box animation, computed from the box's
            // position and rotation, where the shut-off prompt shows.
            game.Play($"goto {BillsyLiamGTA.Common.SHVDN.Elements.Extensions.GetAnimInitialOffsetPosition("ANIM@GANGOPS@HANGER@FUSE_BOX@", "switch_on", box.Position, box.Rotation)}");
            game.Expect("help: Press ~INPUT_CONTEXT~ to shut off the power.");
            game.Play("press Context");
            game.Expect("sound: emp_activate");
            // With the power off, 3 seconds at the exit must not start the escape.
            game.Play(Exit, "wait 3000");
            Assert.False(game.Printed("HS3F_ALL_ESC"));
            // The escape waits for the power to return, checked for up to 121 seconds of game
            // time.
            Assert.True(game.WaitFor("sound: power_on", 121000));
            game.Expect("cutscene: started HS3F_ALL_ESC");
            // Expect matches by substring, so HS3F_ALL_ESC alone would also accept the _B cutscene
            // of the unseen run.
            Assert.False(game.Printed("HS3F_ALL_ESC_B"));
            game.Expect("subtitle: Lose the Cops.");
            Assert.Equal(5, Sim.State.Player.Wanted.WantedLevel);
            Assert.Equal(5, BillsyLiamGTA.Common.SHVDN.Respawn.ReturnWantedLevel);
        }

        [Fact]
        public void Quit_in_the_vault_cleans_up_and_gives_the_player_back()
        {
            // A non-freemode model gets no outfit row, which Ready detects and adjusts its rows
            // for.
            var game = Game.InLobby("player_zero");
            game.Play("tick");
            game.Ready(1, halloween: false);
            game.Expect("subtitle: Grab the ~g~loot.");
            game.Grab(Game.Trolly0, 2);
            game.Play("quit");
            Assert.True(game.Printed("blip removed: \"Belle\""));
            Assert.Equal(7, game.Lines.Count(l => l.Contains("blip removed: \"Loot\"")));
            Assert.True(game.Printed("timer bar: TAKE removed"));
            // Only the player and the three vault-door props listed remain.
            Assert.Equal(new[] { "player_zero", "ch_prop_ch_vault_d_door_01a", "ch_prop_ch_vault_slide_door_lrg", "ch_prop_ch_vault_slide_door_sm" },
                Sim.Entities.Values.Select(e => e.Model.ToString()).Distinct());
            Assert.Empty(Sim.Blips);
            Assert.Empty(Sim.State.LoopedEffects);
            Assert.Empty(Sim.State.Cameras);
            Assert.Empty(Sim.State.Scenes);
            Assert.Empty(Sim.State.PinnedInteriors);
            Assert.True(Sim.State.Player.controlOn);
            Assert.True(game.Player.IsVisible);
            Assert.False(Sim.State.HudHidden);
            Assert.Empty(Sim.State.AudioFlags);
            Assert.Empty(game.Player.Weapons.ammo);
            Assert.DoesNotContain(game.Player.components.Values, c => c.drawable != 0);

            // A second CleanUp may print only stop-score music lines; Assert.All also passes when
            // it prints nothing.
            int printed = game.Lines.Count;
            game.Driver.Script<ModProcess>().CleanUp();
            Assert.All(game.Lines.Skip(printed), l => Assert.Contains("music: GTA_ONLINE_STOP_SCORE", l));
        }
    }
}
