// Replacement for the helper library's fingerprint scanner: a fingerprint-matching hack (Heist) or a keycard swipe (Concierge).
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint
{
    public enum FingerprintScannerType { Heist, Concierge }

    public class FingerprintScanner
    {
        public const int Prints = 4, Tries = 3;
        private static readonly List<FingerprintScanner> Live = new List<FingerprintScanner>();

        private readonly Vector3 position;
        private bool active, disposed;
        private int target, choice, triesLeft;

        public FingerprintScanner(Vector3 position, float heading, FingerprintScannerType type)
        {
            this.position = position;
            Type = type;
            Index = Live.Count;
            Live.Add(this);
        }

        public bool CanBeUsed { get; private set; } = true;
        public FingerprintScannerType Type { get; set; }
        public int Index { get; }

        public void Update()
        {
            if (!CanBeUsed || disposed) return;
            if (!active)
            {
                if (Game.Player.Character.Position.DistanceTo(position) > 1.5f) return;
                Screen.ShowHelpTextThisFrame(Type == FingerprintScannerType.Heist ? "Press ~INPUT_CONTEXT~ to hack the fingerprint scanner." : "Press ~INPUT_CONTEXT~ to swipe the keycard.");
                if (!Game.IsControlJustPressed(GTA.Control.Context)) return;
                active = true;
                Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
                target = Sim.State.Random.Next(Prints);
                choice = 0;
                triesLeft = Tries;
                Sim.Print("minigame", $"scanner {Index} {Type} started" + (Type == FingerprintScannerType.Heist ? $": match print {target + 1} of {Prints}" : ""));
                return;
            }
            if (Type == FingerprintScannerType.Concierge)
            {
                Screen.ShowHelpTextThisFrame("Press ~INPUT_FRONTEND_ACCEPT~ to swipe.");
                if (Game.IsControlJustPressed(GTA.Control.FrontendAccept)) Done(true);
                return;
            }
            if (Game.IsControlJustPressed(GTA.Control.FrontendLeft)) choice = (choice + Prints - 1) % Prints;
            if (Game.IsControlJustPressed(GTA.Control.FrontendRight)) choice = (choice + 1) % Prints;
            Screen.ShowHelpTextThisFrame($"Print {choice + 1} of {Prints} selected, {triesLeft} tries left. ~INPUT_FRONTEND_ACCEPT~ to pick.");
            if (!Game.IsControlJustPressed(GTA.Control.FrontendAccept)) return;
            if (choice == target)
            {
                Done(true);
                return;
            }
            Sim.Print("minigame", $"scanner {Index} wrong print");
            if (--triesLeft == 0) Done(false);
        }

        private void Done(bool success)
        {
            active = false;
            Screen.ClearHelpText();
            Game.Player.SetControlState(true);
            CanBeUsed = !success;
            Sim.Print("minigame", $"scanner {Index} {(success ? "passed" : "failed")}");
        }

        public void Dispose()
        {
            disposed = true;
            Live.Remove(this);
        }
    }
}
