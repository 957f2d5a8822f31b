/*
 * Checks what each approach sets up before its first objective, what Halloween mode changes, how
 * loading fails when an interior stays invalid, and how cabinet models map to minigames. Every
 * test starts from the lobby through Game.InLobby and Ready, then reads the log, Sim.State or the
 * mod's private fields.
 */
using System.Collections.Generic;
using System.Linq;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using GTA;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class IntroTests
    {
        /// <summary>
        /// Approaches 0 to 4 in lobby order, each with its intro cutscene and its first objective
        /// subtitle.
        /// </summary>
        [Theory]
        [InlineData(0, "HS3F_MUL_RP1", "Rappel down the ~y~elevator shaft.")]
        [InlineData(1, "HS3F_SUB_VLT", "Grab the ~g~loot.")]
        [InlineData(2, "HS3F_DIR_ENT", "Go to the ~y~staff lobby.")]
        [InlineData(3, "HS3F_DIR_SEW", "Go to one of the ~g~keypads.")]
        [InlineData(4, "HS3F_SUB_CEL", "Go to the ~y~basement.")]
        public void Each_approach_plays_its_intro_and_reaches_its_first_objective(int approach, string cutscene, string objective)
        {
            var game = Game.InLobby().Ready(approach);
            game.Expect($"subtitle: {objective}");
            Assert.True(game.Printed("blip added: \"Belle\""));
            Assert.True(game.Printed($"cutscene: started {cutscene}"));
            Assert.True(game.Printed($"cutscene: ended {cutscene}"));
            Assert.True(game.Printed("celebration: HEIST | Belle's Diamond Casino Heist ("));
            Assert.True(game.Printed("timer bar: TAKE $0"));
            // Thermal charges are only shown for approaches 2 and 3.
            Assert.Equal(approach == 2 || approach == 3, game.Printed("timer bar: THERMAL CHARGES 2"));
            // 19 guard lines for Main Entrance and 11 for every other approach.
            Assert.Equal(19, game.Lines.Count(l => l.Contains("guard: ")) + (approach == 2 ? 0 : 8));
            Assert.True(Sim.State.Player.controlOn);
            Assert.False(Sim.State.HudHidden);
            Assert.Equal(3, game.Player.Weapons.ammo.Count);
        }

        [Fact]
        public void Halloween_brings_zombies_the_inferno_music_and_the_night()
        {
            var game = Game.InLobby().Ready(2, halloween: true);
            game.Expect("subtitle: Go to the ~y~staff lobby.");
            Assert.True(game.Printed("music: SMG_MP_INFERNO_START_MUSIC"));
            Assert.True(game.Printed("celebration: HEIST | Belle's Diamond Casino Heist | HALLOWEEN"));
            Assert.Equal(21, Sim.State.ClockHour);
            Assert.Equal("HALLOWEEN", Sim.State.Weather);
            var guards = BillsyLiamGTA.Common.SHVDN.Ped.EnemyHandler.ToList().Select(e => e.Handle).ToList();
            Assert.Equal(19, guards.Count);
            // Every guard that is not a freemode male is a zombie at full health of 500 or 1000
            // with the zombie walk; exactly one freemode male remains, at 100 health.
            foreach (Ped zombie in guards.Where(g => g.Model != PedHash.FreemodeMale01))
            {
                Assert.Contains(zombie.Health, new[] { 500, 1000 });
                Assert.Equal(zombie.Health, zombie.MaxHealth);
                Assert.Equal("clipset@anim@ingame@move_m@zombie@core", zombie.MovementClipSet);
            }
            Assert.Single(guards, g => g.Model == PedHash.FreemodeMale01 && g.Health == 100);
        }

        [Fact]
        public void Loading_gives_up_after_30_seconds_when_an_interior_stays_invalid()
        {
            var game = Game.InLobby();
            Sim.State.InvalidInteriors.Add("ch_DLC_Casino_Vault");
            game.Ready(4);
            // Nothing starts in the first 29 seconds; the timeout error must follow within 2 more,
            // and the failure still stops the score and unpins every interior.
            Assert.False(game.WaitFor("cutscene: started", 29000));
            Assert.True(game.WaitFor("error: DorbeRex.ModProcess: TimeoutException: [ModProcess]: Timed out while initializing Heist Finale", 2000));
            Assert.True(game.Printed("music: GTA_ONLINE_STOP_SCORE"));
            Assert.Empty(Sim.State.PinnedInteriors);
        }

        [Fact]
        public void Cabinet_models_decide_their_minigame()
        {
            var game = Game.InLobby().Ready(4);
            // The cabinet and minigame lists are filled by the time the cutscene starts loading.
            game.Expect("loading: Loading Cutscene");
            var cabinets = game.Field<List<Prop>>("Cabinets");
            var minigames = game.Field<List<BaseMinigame>>("Minigames");
            Assert.Equal(42, cabinets.Count);
            int Count(string model) => cabinets.Count(c => c.Model == model);
            // Models 01b, 01e and 01h give Lockbox patterns 1, 2 and 3, and 02a gives an Artwork.
            foreach (var (model, pattern) in new[] { ("ch_prop_ch_sec_cabinet_01b", 1), ("ch_prop_ch_sec_cabinet_01e", 2), ("ch_prop_ch_sec_cabinet_01h", 3) })
                Assert.Equal(Count(model), minigames.OfType<Lockbox>().Count(l => l.Pattern == pattern));
            Assert.Equal(Count("ch_prop_ch_sec_cabinet_02a"), minigames.OfType<Artwork>().Count());
            // Every cabinet except 04a models and ones whose model hash is 0 gets one minigame,
            // and 8 minigames do not come from cabinets: with 3 such cabinets the list would hold
            // 42 - 3 + 8 = 47.
            Assert.Equal(42 - Count("ch_prop_ch_sec_cabinet_04a") - cabinets.Count(c => c.Model.Hash == 0), minigames.Count - 8);
        }
    }
}
