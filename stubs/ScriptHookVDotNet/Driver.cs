// The driver of the stand-in game, shared by the host program and the tests: loads the scripts as
// ScriptHookVDotNet does and plays the typed commands of a player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GTA.Math;

namespace GTA.StandIn
{
    public sealed class Driver
    {
        public readonly List<string> Lines = new List<string>();

        public Driver(int? seed = null, IEnumerable<string> missingDlcs = null, Action<string> echo = null)
        {
            Sim.Reset(seed, missingDlcs, line =>
            {
                Lines.Add(line);
                echo?.Invoke(line);
            });
        }

        /// <summary>Creates every public non-abstract Script subclass of the assemblies; a constructor that throws leaves that script out.</summary>
        public void Load(params Assembly[] assemblies)
        {
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()))
            {
                if (!type.IsPublic || type.IsAbstract || !type.IsSubclassOf(typeof(Script))) continue;
                try
                {
                    Sim.AddScript((Script)Activator.CreateInstance(type));
                }
                catch (Exception e)
                {
                    Sim.Print("error", $"{type.FullName} did not start: {Sim.Describe(e)}");
                }
            }
        }

        public T Script<T>() where T : Script => Sim.State.Scripts.OfType<T>().FirstOrDefault();

        /// <summary>Runs one command line; false once the line is quit.</summary>
        public bool Run(string line)
        {
            int hash = line.IndexOf('#');
            string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            Ped player = Sim.State.Player.Character;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "quit":
                        Quit();
                        return false;
                    case "tick":
                        for (int i = words.Length > 1 ? (int)Number(1) : 1; i > 0; i--) Sim.Frame();
                        break;
                    case "wait":
                        int until = Sim.State.GameTime + (int)Number(1);
                        while (Sim.State.GameTime < until) Sim.Frame();
                        break;
                    case "press":
                        Sim.State.PendingPresses.Add((Control)Enum.Parse(typeof(Control), words[1], true));
                        break;
                    case "goto":
                        player.task = null;
                        player.position = new Vector3(Number(1), Number(2), Number(3));
                        break;
                    case "model":
                        player.model = new Model(words[1]);
                        player.components.Clear();
                        Sim.Print("player", $"model {player.Model}");
                        break;
                    case "shoot":
                        var at = new Vector3(Number(1), Number(2), Number(3));
                        Sim.State.PendingBullets.Add(at);
                        foreach (Ped ped in Sim.Entities.Values.OfType<Ped>().Where(p => p.Position.DistanceTo(at) <= 1f && !p.IsInvincible))
                        {
                            ped.health -= 50f;
                            ped.damaged = true;
                        }
                        break;
                    case "wanted":
                        Sim.State.Player.Wanted.WantedLevel = (int)Number(1);
                        break;
                    case "status":
                        Player p = Sim.State.Player;
                        Sim.Print("status", $"at {player.Position} heading {player.Heading:0.#} model {player.Model} health {player.Health} money {p.Money} " +
                            $"wanted {p.Wanted.WantedLevel} control {(p.controlOn ? "on" : "off")} weapons {player.Weapons}");
                        break;
                    default:
                        Sim.Print("error", $"unknown command '{words[0]}'");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Sim.Print("error", $"bad command '{line.Trim()}': {e.Message}");
            }
            return true;
        }

        /// <summary>Ends the game: every script still running is aborted, as ScriptHookVDotNet does on unload.</summary>
        public void Quit()
        {
            foreach (Script script in Sim.State.Scripts.ToList()) Sim.Abort(script);
        }
    }
}
