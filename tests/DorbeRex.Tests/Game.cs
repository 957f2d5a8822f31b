using System.Collections.Generic;
using System.Linq;
using BillsyLiamGTA.Common.SHVDN.Ped;
using DorbeRex;
using GTA.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeRex.Tests
{
    /// <summary>The mod loaded into the stand-in game through the host's driver, played with the host's commands.</summary>
    public sealed class Game
    {
        public readonly Driver Driver;

        public Game(int seed = 1, params string[] missingDlcs)
        {
            Driver = new Driver(seed, missingDlcs);
            Driver.Load(typeof(EnemyHandler).Assembly, typeof(ModProcess).Assembly);
        }

        public List<string> Lines => Driver.Lines;

        public Game Play(params string[] commands)
        {
            foreach (string command in commands) Driver.Run(command);
            return this;
        }

        private int cursor;

        /// <summary>Runs frames until a line containing the text is printed after the last line waited for (or the time is up).</summary>
        public bool WaitFor(string text, int ms = 60000)
        {
            int until = Sim.State.GameTime + ms;
            while (Sim.State.GameTime < until)
            {
                int found = Lines.FindIndex(cursor, l => l.Contains(text));
                if (found >= 0)
                {
                    cursor = found + 1;
                    return true;
                }
                Driver.Run("tick");
            }
            return false;
        }

        /// <summary>Waits for each text to be printed, in order.</summary>
        public Game Expect(params string[] texts)
        {
            foreach (string text in texts) Assert.True(WaitFor(text), $"not printed: {text}");
            return this;
        }

        public bool Printed(string text) => Lines.Any(l => l.Contains(text));

        public GTA.Ped Player => Sim.State.Player.Character;

        /// <summary>At the entry marker as a freemode model, started, the lobby shown.</summary>
        public static Game InLobby(string model = "mp_m_freemode_01", int seed = 1)
        {
            var game = new Game(seed);
            game.Play("goto 923.5 47.4 80.1", $"model {model}", "tick 2", "press Context", "tick 3");
            return game;
        }

        /// <summary>From the lobby: picks the approach (0 Rappel to 5 Random), maybe Halloween, and presses Ready.</summary>
        public Game Ready(int approach, bool halloween = false)
        {
            int halloweenRow = Printed("Outfit: <") ? 3 : 2;
            Select(0, right: approach);
            if (halloween) Select(halloweenRow).Play("press FrontendAccept", "tick").Select(1);
            else Select(halloweenRow + 1);
            return Play("press FrontendAccept", "tick");
        }

        public T Field<T>(string name) =>
            (T)typeof(ModProcess).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Driver.Script<ModProcess>());

        /// <summary>At the outer keypad 0 (in the vault's interior): gets in position, then swipes or backs out.</summary>
        public Game Keycard(string input = "FrontendAccept") => Play("goto 2465.1 -281.62 -70.365").Swipe(input);

        /// <summary>At a keypad: gets in position, then swipes (FrontendAccept) or backs out (FrontendCancel).</summary>
        public Game Swipe(string input = "FrontendAccept") =>
            Expect("help: Press ~INPUT_CONTEXT~ to get in position").Play("press Context")
                .Expect("To back out press ~INPUT_FRONTEND_CANCEL~.").Play($"press {input}");

        public const string Trolly0 = "2518.9 -238.63 -71.26", Trolly1 = "2523.6 -232.29 -71.26";

        /// <summary>At a vault trolly: starts grabbing and grabs that many stacks.</summary>
        public Game Grab(string trolly, int stacks)
        {
            Play($"goto {trolly}").Expect("help: Press ~INPUT_CONTEXT~ to start grabbing.");
            Play("press Context").Expect("minigame: TrollyGrab started");
            for (int i = 0; i < stacks; i++) Play("press Attack", "tick");
            return this;
        }

        /// <summary>Celebrity from Ready to the open vault, by the shortest way.</summary>
        public Game CelebrityInVault()
        {
            Ready(4).Expect("subtitle: Go to the ~y~basement.");
            Play("goto 2475 -262 -70.6").Expect("blip removed: \"Stairs\"");
            Keycard().Expect("subtitle: Enter the ~y~mantrap.");
            Play("goto 2427.48 -246.97 -71").Expect("subtitle: Go to the ~y~vault door.");
            return Play("goto 2504.97 -238.31 -70.18").Expect("subtitle: Grab the ~g~loot.");
        }

        /// <summary>In the vault: empties a trolly, leaves, swipes the inner keycards and goes back out through the mantrap.</summary>
        public Game LootAndLeave()
        {
            Grab(Trolly0, BillsyLiamGTA.Common.SHVDN.Minigames.TrollyGrab.Stacks);
            Play("goto 2493.3 -241.37 -70.37").Swipe().Expect("subtitle: Enter the ~y~mantrap.");
            return Play("goto 2427.48 -246.97 -71").Expect("subtitle: Exit the Casino via the ~y~Staff Lobby.");
        }

        /// <summary>At the vault door of a loud approach: plants the right then the left charges and detonates from outside the blast radius.</summary>
        public Game PlantAndDetonate(bool tryInsideFirst = false)
        {
            Expect("subtitle: Plant the ~g~explosives.");
            foreach (var (spot, charges) in new[] { ("2506.12 -240.71 -70.18", new[] { "first", "next", "final" }), ("2503.48 -240.91 -70.18", new[] { "first", "final" }) })
            {
                Play($"goto {spot}").Expect("help: Press ~INPUT_CONTEXT~ to plant explosives").Play("press Context");
                foreach (string charge in charges) Expect($"help: Press ~INPUT_ATTACK~ to plant the {charge} explosive.").Play("press Attack");
                Expect("player: outfit");
            }
            Expect("radius 8", "subtitle: Leave the ~r~blast radius.");
            if (tryInsideFirst)
            {
                Play("press Context", "tick 30");
                Assert.False(Printed("effect: cut_hs3f_exp_vault"));
            }
            Play("goto 2504.97 -225 -70.18").Expect("help: Press ~INPUT_CONTEXT~ to detonate the explosives.");
            return Play("press Context").Expect("effect: cut_hs3f_exp_vault", "subtitle: Grab the ~g~loot.");
        }

        /// <summary>Moves the lobby cursor down that many rows, then slides the row right that many times.</summary>
        public Game Select(int row, int right = 0)
        {
            for (int i = 0; i < row; i++) Play("press FrontendDown", "tick");
            for (int i = 0; i < right; i++) Play("press FrontendRight", "tick");
            return this;
        }
    }
}
