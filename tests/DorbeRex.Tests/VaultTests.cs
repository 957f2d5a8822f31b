/*
 * Covers the vault phase once the Grab-the-loot subtitle appears: the seven trollies and their
 * loot blips, the countdown, the nerve agent, leaving and re-entering the vault, the take bar and
 * banknote effects. Each test starts from the same readied approach with an optional player model.
 * The take is checked by summing the dollar amounts the minigames report in their printed lines
 * and comparing the sum with the take timer bar.
 */
using System.Collections.Generic;
using System.Linq;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using GTA;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class VaultTests
    {
        /// <summary>
        /// Trolly positions come from the Game helper, so the goto commands and grabs use the same
        /// points.
        /// </summary>
        private const string Trolly0 = Game.Trolly0, Trolly1 = Game.Trolly1;

        /// <summary>
        /// Readies approach 1 with the given player model and waits until the vault loot subtitle
        /// appears.
        /// </summary>
        private static Game InVault(string model = "mp_m_freemode_01")
        {
            var game = Game.InLobby(model).Ready(1);
            game.Expect("subtitle: Grab the ~g~loot.");
            return game;
        }

        private static void Grab(Game game, string trolly, int stacks) => game.Grab(trolly, stacks);

        /// <summary>
        /// The take is read from the mod's take timer bar field.
        /// </summary>
        private static int Take(Game game) => game.Field<NumberTimerBar>("TakeTimerBar").Value;

        [Fact]
        public void Lucky_loots_leaves_the_vault_and_swipes_the_inner_keycards()
        {
            var game = InVault();
            game.Expect("timer bar: TIME 3:59");
            // The vault holds seven loot blips, one per trolly in the list checked in the next
            // test.
            Assert.Equal(7, game.Lines.Count(l => l.Contains("blip added: \"Loot\"")));
            Grab(game, Trolly0, TrollyGrab.Stacks);
            game.Expect("trolly empty");
            Assert.True(Sim.State.Player.controlOn);
            game.Expect("subtitle: Continue ~g~looting ~w~or leave the ~y~vault.");
            // Only 3 stacks are taken from the second trolly before backing out with Cancel, so
            // the take is a partial second trolly.
            Grab(game, Trolly1, 3);
            game.Play("press FrontendCancel", "tick");
            Assert.True(Sim.State.Player.controlOn);
            // Each hands-over line is split at '$' and its commas are removed, so "$20,000" adds
            // 20000 to the sum.
            int grabbed = game.Lines.Where(l => l.Contains("TrollyGrab hands over $")).Sum(l => int.Parse(l.Split('$')[1].Replace(",", "")));
            Assert.Equal(grabbed, Take(game));
            Assert.True(grabbed > 0);
            game.Play("goto 2493.3 -241.37 -70.37");
            // Reaching the vault exit after looting removes the timer, warns about re-entry and
            // moves on to the keypads.
            game.Expect("timer bar: TIME removed",
                "help: If you re-enter the vault the nerve agent will be released and the alarms will be triggered.",
                "subtitle: Go to one of the ~g~keypads.",
                "help: Press ~INPUT_CONTEXT~ to get in position");
            game.Play("press Context");
            game.Expect("To back out press ~INPUT_FRONTEND_CANCEL~.");
            game.Play("press FrontendAccept");
            game.Expect("sound: Keycard_Success", "subtitle: Enter the ~y~mantrap.");
        }

        [Fact]
        public void The_vault_is_not_left_before_a_trolly_is_looted()
        {
            var game = InVault();
            // Without an emptied trolly, even 3 s at the exit gives no re-entry warning and the
            // loot subtitle stays.
            game.Play("goto 2493.3 -241.37 -70.37", "wait 3000");
            Assert.False(game.Printed("If you re-enter the vault"));
            Assert.True(game.Field<List<TrollyGrab>>("VaultTrollies").Count == 7);
            Assert.Equal("Grab the ~g~loot.", Sim.State.SubtitleText);
        }

        [Fact]
        public void The_countdown_ends_in_red_and_the_nerve_agent_kills_until_the_player_leaves()
        {
            var game = InVault();
            // The countdown starts at 3:59, which is 239 s; after waiting 229 s, 10 s remain and
            // the title turns red.
            game.Play("wait 229000");
            game.Expect("timer bar: TIME 0:10 title rgb(224,50,50)");
            Assert.True(game.WaitFor("help: The nerve agent has been released, leave the vault.", 12000));
            game.Expect("effect: scr_ch_finale_poison_gas", "effect: scr_ch_finale_vault_haze");
            game.Play("wait 9000");
            Assert.Equal("spectator6", Sim.State.Timecycle);
            Assert.True(game.Player.HealthFloat < 200f);
            // The player is killed by the gas and respawns within 150,000 ms inside the vault area
            // with no wanted level.
            Assert.True(game.WaitFor("player: respawned", 150000));
            game.Expect("player: moved to 2508.85 -238.37 -70.75");
            Assert.Equal(0, Sim.State.Player.Wanted.WantedLevel);
            // Walking out of the vault clears the gas timecycle and stops the camera shake.
            game.Play("goto 2493.3 -241.37 -70.37", "tick");
            Assert.Null(Sim.State.Timecycle);
            Assert.False(Sim.State.GameplayCamShaking);
        }

        [Fact]
        public void Coming_back_into_the_vault_after_leaving_it_releases_the_gas_and_the_alarms()
        {
            var game = InVault();
            Grab(game, Trolly0, TrollyGrab.Stacks);
            game.Play("goto 2493.3 -241.37 -70.37");
            game.Expect("subtitle: Go to one of the ~g~keypads.");
            // Leaving alone must not start the alarm; only coming back to a trolly does.
            Assert.False(game.Printed("AZ_H3_Casino_Alarm_Zone_02_Interior on"));
            game.Play($"goto {Trolly1}");
            game.Expect("sound: AZ_H3_Casino_Alarm_Zone_02_Interior on", "effect: scr_ch_finale_vault_haze");
        }

        [Fact]
        public void The_take_adds_a_cabinet_and_a_trolly_together()
        {
            var game = InVault();
            var lockbox = game.Field<List<BaseMinigame>>("Minigames").OfType<Lockbox>().First(l => l.Pattern == 1);
            Prop cabinet = (Prop)typeof(BaseMinigame).GetField("prop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lockbox);
            game.Play($"goto {cabinet.Position}");
            game.Expect("help: Press ~INPUT_CONTEXT~ to crack the lockbox.");
            game.Play("press Context", "tick", "press FrontendLeft", "tick", "press FrontendRight", "tick", "press FrontendUp", "tick");
            game.Expect("minigame: Lockbox hands over $15,000");
            Grab(game, Trolly0, 1);
            game.Expect("minigame: TrollyGrab hands over $");
            // The take must equal the cabinet's 15,000 plus the amount of the single stack
            // grabbed.
            string stack = game.Lines.Last(l => l.Contains("TrollyGrab hands over $")).Split('$')[1].Replace(",", "");
            Assert.Equal(15000 + int.Parse(stack), Take(game));
        }

        [Fact]
        public void Banknotes_burst_from_a_shot_player_only_once_a_trolly_is_looted()
        {
            var game = InVault("player_zero");
            game.Play($"shoot {game.Player.Position}", "tick 3");
            // Before any trolly is emptied, shooting the player gives no banknote effect; after
            // one is emptied, the effect appears on the shot ped.
            Assert.False(game.Printed("effect: scr_heist_ornate_banknotes"));
            Grab(game, Trolly0, TrollyGrab.Stacks);
            game.Expect("trolly empty");
            game.Play("tick 3");
            Assert.False(game.Printed("effect: scr_heist_ornate_banknotes"));
            game.Play($"shoot {game.Player.Position}", "tick 3");
            Assert.True(game.Printed("effect: scr_heist_ornate_banknotes on ped player_zero"));
        }
    }
}
