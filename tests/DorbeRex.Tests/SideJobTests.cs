/*
 * Exercises the side activities inside the casino once a route has been readied: the cash room
 * door, the power box, lockbox and artwork minigames, the fingerprint scanners, guard alerts and a
 * halloween zombie. Tests reach into the mod's fields by name and into the minigame base class by
 * reflection to find the props to walk to. Each test then drives the game with command strings and
 * asserts on printed lines, the take timer bar, help text and the shared simulated state.
 */
using System.Collections.Generic;
using System.Linq;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint;
using BillsyLiamGTA.Common.SHVDN.Ped;
using GTA;
using GTA.Math;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class SideJobTests
    {
        /// <summary>
        /// Readies the lobby with the given approach and halloween flag, waits for a subtitle line
        /// and runs three ticks so the casino props and guards are in place before a test starts.
        /// </summary>
        private static Game InCasino(int approach = 1, bool halloween = false)
        {
            var game = Game.InLobby().Ready(approach, halloween);
            game.Expect("subtitle: ");
            game.Play("tick 3");
            return game;
        }

        /// <summary>
        /// The cash room door is found by model among all simulated props; First throws if no such
        /// prop exists.
        /// </summary>
        private static Prop CashRoomDoor => Sim.Entities.Values.OfType<Prop>().First(p => p.Model == "ch_prop_ch_vault_d_door_01a");

        /// <summary>
        /// Reads the non-public instance field "prop" of BaseMinigame, which holds the prop the
        /// player walks to; if the field is missing, GetField returns null and the GetValue call
        /// throws.
        /// </summary>
        private static Prop PropOf(BaseMinigame minigame) =>
            (Prop)typeof(BaseMinigame).GetField("prop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(minigame);

        [Fact]
        public void The_cash_room_opens_from_outside_and_inside_and_closes_8_seconds_later()
        {
            var game = InCasino();
            game.Play("goto 2525.2 -279.6 -58.93");
            game.Expect("help: Press ~INPUT_CONTEXT~ to open the door.");
            game.Play("press Context");
            game.Expect("sound: cash_room_door_button", "sound: cash_room_door_open");
            game.Play("wait 10100");
            // After a little over 10 s the door has swung from its closed heading of 180 to 100.
            Assert.Equal(100f, CashRoomDoor.Heading, 1);
            // Time is taken after the open wait, so the range below is the delay from that point
            // to the close sound.
            int opened = Sim.State.GameTime;
            game.Expect("sound: cash_room_door_close_end");
            Assert.InRange(Sim.State.GameTime - opened, 8000, 10500);
            Assert.True(Sim.State.Player.controlOn);
            game.Play("wait 10100");
            Assert.Equal(180f, CashRoomDoor.Heading, 1);

            game.Play("goto 2522.95 -286.38 -58.41");
            game.Expect("help: Press ~INPUT_CONTEXT~ to open the door.");
            game.Play("press Context");
            game.Expect("sound: cash_room_door_button", "sound: cash_room_door_open");
            game.Play("wait 10100");
            opened = Sim.State.GameTime;
            game.Expect("sound: cash_room_door_close_end");
            // Opened from inside, the close comes sooner, within 7,000 to 8,500 ms of the same
            // point.
            Assert.InRange(Sim.State.GameTime - opened, 7000, 8500);
            game.Play("wait 10100");
            Assert.Equal(180f, CashRoomDoor.Heading, 1);
        }

        [Fact]
        public void The_exit_button_wins_when_both_buttons_are_in_reach()
        {
            var game = InCasino();
            // Moving the exit button to 0.5 units from the spot the player walks to puts both
            // buttons in reach at once.
            game.Field<Prop>("ExitDailyStorageButton").Position = new Vector3(2525.2f, -279.1f, -58.93f);
            game.Play("goto 2525.2 -279.6 -58.93");
            game.Expect("help: Press ~INPUT_CONTEXT~ to open the door.");
            game.Play("press Context", "tick 2");
            Assert.True(game.Field<bool>("ExitingCashRoomVault"));
            // An exit press is shown by the exit flag being set and the push-button step having
            // reached 7 or more.
            Assert.True(game.Field<int>("CashRoomPushButtonIndex") >= 7);
        }

        [Fact]
        public void A_lockbox_and_an_artwork_add_their_value_once()
        {
            var game = InCasino();
            var minigames = game.Field<List<BaseMinigame>>("Minigames");
            var take = game.Field<BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars.NumberTimerBar>("TakeTimerBar");
            Prop lockbox = PropOf(minigames.OfType<Lockbox>().First(l => l.Pattern == 2));
            game.Play($"goto {lockbox.Position}");
            game.Expect("help: Press ~INPUT_CONTEXT~ to crack the lockbox.");
            // Pattern 2 is solved by the six directions Up, Left, Up, Down, Left, Right, each
            // followed by a tick so the input is read.
            game.Play("press Context", "tick", "press FrontendUp", "tick", "press FrontendLeft", "tick", "press FrontendUp", "tick",
                "press FrontendDown", "tick", "press FrontendLeft", "tick", "press FrontendRight", "tick");
            game.Expect("minigame: Lockbox hands over $20,000");
            Assert.Equal(20000, take.Value);
            game.Play("tick 2");
            // Once cracked, the lockbox no longer offers help text.
            Assert.Null(Sim.State.HelpText);

            Prop artwork = PropOf(minigames.OfType<Artwork>().First());
            game.Play($"goto {artwork.Position}");
            game.Expect("help: Press ~INPUT_CONTEXT~ to cut the painting.");
            game.Play("press Context", "tick");
            for (int i = 0; i < 4; i++) game.Play("press Attack", "tick");
            game.Expect("minigame: Artwork hands over $50,000");
            Assert.Equal(70000, take.Value);
            // Pressing Context again at the cut painting must not start the artwork a second time,
            // so only one start line exists.
            game.Play("press Context", "tick 3");
            Assert.Single(game.Lines, l => l.Contains("Artwork started"));
        }

        [Fact]
        public void Main_Entrance_scanners_count_down_the_thermal_charges_and_a_used_one_stays_used()
        {
            var game = InCasino(2);
            var scanners = game.Field<List<FingerprintScanner>>("lFingerprintScanners");
            // One standing spot per scanner, in the same order as the scanner list.
            string[] spots = { "2519.8 -226.47 -70.34", "2514.86 -223.51 -70.34", "2519.83 -250.6 -70.34" };
            for (int i = 0; i < 3; i++)
            {
                game.Play($"goto {spots[i]}");
                game.Expect("help: Press ~INPUT_CONTEXT~ to hack the fingerprint scanner.");
                game.Play("press Context", "tick");
                string started = game.Lines.Last(l => l.Contains($"scanner {i} Heist started"));
                // The start line holds a 1-based print number; "match print 3" gives target 2,
                // which means two Right presses from the first print.
                int target = int.Parse(started.Split(new[] { "match print " }, System.StringSplitOptions.None)[1].Split(' ')[0]) - 1;
                // The first scanner also checks a wrong answer: it steps one print away from the
                // target, accepts to get the wrong-print line, then steps back before the normal
                // presses.
                if (i == 0)
                {
                    game.Play($"press {(target == 0 ? "FrontendRight" : "FrontendLeft")}", "tick", "press FrontendAccept", "tick");
                    game.Expect("scanner 0 wrong print");
                    game.Play($"press {(target == 0 ? "FrontendLeft" : "FrontendRight")}", "tick");
                }
                for (int r = 0; r < target; r++) game.Play("press FrontendRight", "tick");
                game.Play("press FrontendAccept", "tick 2");
                game.Expect($"scanner {i} passed");
                Assert.False(scanners[i].CanBeUsed);
                // Three scanners and three charges: after scanner i passes, 2 − i remain, ending
                // at 0, which is drawn in red.
                game.Expect($"timer bar: THERMAL CHARGES {2 - i}");
            }
            Assert.True(game.Printed("THERMAL CHARGES 0 number rgb(255,0,0)"));
            Assert.Equal(FingerprintScannerType.Concierge, scanners[0].Type);
            // A used scanner gives no help prompt when the player returns to it.
            game.Play($"goto {spots[0]}", "tick 2");
            Assert.Null(Sim.State.HelpText);
        }

        [Fact]
        public void Cutting_the_power_halves_the_guards_sight_for_two_minutes_then_sets_it_to_7()
        {
            var game = InCasino();
            Prop box = game.Field<Prop>("PowerBox");
            // The player must stand where the fuse-box animation begins, derived from the box's
            // position and rotation.
            Vector3 spot = Extensions.GetAnimInitialOffsetPosition("ANIM@GANGOPS@HANGER@FUSE_BOX@", "switch_on", box.Position, box.Rotation);
            game.Play($"goto {spot}");
            game.Expect("help: Press ~INPUT_CONTEXT~ to shut off the power.");
            game.Play("press Context");
            game.Expect("sound: emp_activate");
            Assert.True(Sim.State.Blackout);
            Assert.Equal("Casino_Lightsoff", Sim.State.Timecycle);
            Assert.True(Sim.State.Player.controlOn);
            // During the blackout every guard's seeing range is 3.5, half of the 7 set after power
            // returns.
            Assert.All(EnemyHandler.ToList(), e => Assert.Equal(3.5f, e.Handle.SeeingRange));
            // The power comes back within 121,000 ms, just over the two minutes the test name
            // gives.
            Assert.True(game.WaitFor("sound: power_on", 121000));
            Assert.False(Sim.State.Blackout);
            Assert.All(EnemyHandler.ToList(), e => Assert.Equal(7f, e.Handle.VisualFieldPeripheralRange));
        }

        [Fact]
        public void A_guard_who_sees_the_player_alerts_the_casino()
        {
            var game = InCasino();
            Assert.False(EnemyHandler.IsAlerted);
            game.Play("goto 2535.1 -268 -58.72");
            // Walking into this guard's view alerts the casino, which switches to action music and
            // turns the interior alarm on.
            game.Expect("guards: alerted by the guard at 2535.1 -272.05", "music: MP_CHF_ACTION", "sound: AZ_H3_Casino_Alarm_Zone_02_Interior on");
        }

        [Fact]
        public void A_shot_zombie_cries_out()
        {
            var game = InCasino(1, halloween: true);
            Ped zombie = EnemyHandler.ToList().First(e => e.Handle.Model == "G_M_M_Zombie_02").Handle;
            game.Play($"shoot {zombie.Position}");
            // The pain sound is awaited for up to 3,000 ms after the shot.
            Assert.True(game.WaitFor("sound: Undead_Pain (DLC_24-1_YK_Survival_Sounds)", 3000));
        }
    }
}
