// Replacement for the helper library's minigames: each waits for the player at its prop, takes input and hands over its value.
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using GTA.StandIn;
using BillsyLiamGTA.Common.SHVDN.Ped;

namespace BillsyLiamGTA.Common.SHVDN.Minigames
{
    public class MinigameValueAddedArgs : EventArgs
    {
        public MinigameValueAddedArgs(int value) { Value = value; }

        public int Value { get; }
    }

    public abstract class BaseMinigame
    {
        protected readonly Prop prop;
        protected bool active;

        protected BaseMinigame(Prop prop) { this.prop = prop; }

        public event EventHandler<MinigameValueAddedArgs> ValueAdded;

        public bool IsLooted { get; protected set; }

        protected abstract string Prompt { get; }

        /// <summary>Called once the player has started the minigame, every frame until it is done.</summary>
        protected abstract void Play();

        protected void AddValue(int value)
        {
            Sim.Print("minigame", $"{GetType().Name} hands over ${value:N0}");
            ValueAdded?.Invoke(this, new MinigameValueAddedArgs(value));
        }

        /// <summary>Called once when the player starts the minigame.</summary>
        protected virtual void Begin() { }

        /// <summary>Ends the player's turn: control back. A minigame left before it is done can be started again.</summary>
        protected virtual void Stop()
        {
            active = false;
            Game.Player.SetControlState(true);
        }

        protected void Finish()
        {
            IsLooted = true;
            Stop();
        }

        public void Update()
        {
            if (IsLooted || prop == null || !prop.Exists()) return;
            if (active)
            {
                Play();
                return;
            }
            if (Game.Player.Character.Position.DistanceTo(prop.Position) > 1.5f) return;
            Screen.ShowHelpTextThisFrame(Prompt);
            if (!Game.IsControlJustPressed(GTA.Control.Context)) return;
            active = true;
            Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
            Sim.Print("minigame", $"{GetType().Name} started");
            Begin();
        }

        public virtual void Dispose() => active = false;
    }

    public class TrollyGrab : BaseMinigame
    {
        public enum TrollyGrabTypes { Cash, Gold, Diamond }

        public const int Stacks = 10;
        private static readonly Dictionary<TrollyGrabTypes, int> StackValues = new Dictionary<TrollyGrabTypes, int>
        {
            { TrollyGrabTypes.Cash, 5000 }, { TrollyGrabTypes.Gold, 7500 }, { TrollyGrabTypes.Diamond, 10000 }
        };

        private readonly TrollyGrabTypes type;
        private int grabbed;
        private Blip blip;
        private SynchronizedScene scene;

        public TrollyGrab(Prop prop, TrollyGrabTypes type) : base(prop) { this.type = type; }

        protected override string Prompt => "Press ~INPUT_CONTEXT~ to start grabbing.";

        /// <summary>The player stands at the trolly with the bag open, in a scene with the trolly.</summary>
        protected override void Begin()
        {
            scene = new SynchronizedScene(prop.Position, prop.Rotation);
            scene.Generate();
            scene.PlayPed(Game.Player.Character, "anim@heists@ornate_bank@grab_cash", "grab");
            scene.IsLooped = true;
        }

        protected override void Stop()
        {
            scene?.Dispose();
            scene = null;
            base.Stop();
        }

        protected override void Play()
        {
            Screen.ShowHelpTextThisFrame($"Press ~INPUT_ATTACK~ to grab. {Stacks - grabbed} stacks left. Press ~INPUT_FRONTEND_CANCEL~ to stop.");
            if (Game.IsControlJustPressed(GTA.Control.FrontendCancel))
            {
                // Stops with the stacks left on the trolly, to be grabbed later.
                Stop();
                return;
            }
            if (!Game.IsControlJustPressed(GTA.Control.Attack)) return;
            grabbed++;
            AddValue(StackValues[type]);
            if (grabbed < Stacks) return;
            Sim.Print("minigame", $"{type} trolly empty");
            prop.model = "hei_prop_hei_cash_trolly_03";
            Finish();
        }

        public void GiveBlip(BlipSprite sprite, BlipColor colour, string name, float scale, bool shortRange)
        {
            RemoveBlip();
            blip = prop.AddBlip();
            blip.Sprite = sprite;
            blip.Color = colour;
            blip.Name = name;
            blip.Scale = scale;
            blip.IsShortRange = shortRange;
        }

        public void RemoveBlip()
        {
            if (blip != null && blip.Exists()) blip.Delete();
            blip = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            scene?.Dispose();
            RemoveBlip();
            if (prop != null && prop.Exists()) prop.Delete();
        }
    }

    /// <summary>A cabinet lockbox: its pattern names the frontend controls to press in order; a wrong one starts the pattern again.</summary>
    public class Lockbox : BaseMinigame
    {
        private static readonly GTA.Control[][] Patterns =
        {
            new[] { GTA.Control.FrontendLeft, GTA.Control.FrontendRight, GTA.Control.FrontendUp },
            new[] { GTA.Control.FrontendUp, GTA.Control.FrontendDown, GTA.Control.FrontendLeft, GTA.Control.FrontendRight },
            new[] { GTA.Control.FrontendRight, GTA.Control.FrontendRight, GTA.Control.FrontendDown, GTA.Control.FrontendUp, GTA.Control.FrontendLeft }
        };

        private int step;

        public Lockbox(Prop prop) : base(prop) { }

        public int Pattern { get; set; } = 1;

        protected override string Prompt => "Press ~INPUT_CONTEXT~ to crack the lockbox.";

        protected override void Play()
        {
            GTA.Control[] pattern = Patterns[Math.Max(1, Math.Min(3, Pattern)) - 1];
            Screen.ShowHelpTextThisFrame($"Press {pattern[step]}.");
            foreach (GTA.Control control in new[] { GTA.Control.FrontendLeft, GTA.Control.FrontendRight, GTA.Control.FrontendUp, GTA.Control.FrontendDown })
            {
                if (!Game.IsControlJustPressed(control)) continue;
                step = control == pattern[step] ? step + 1 : 0;
                if (step < pattern.Length) return;
                AddValue(5000 * pattern.Length);
                Finish();
                return;
            }
        }
    }

    /// <summary>A painting on its cabinet: cut its four corners with Attack.</summary>
    public class Artwork : BaseMinigame
    {
        private int cuts;

        public Artwork(Prop prop) : base(prop) { }

        protected override string Prompt => "Press ~INPUT_CONTEXT~ to cut the painting.";

        protected override void Play()
        {
            Screen.ShowHelpTextThisFrame($"Press ~INPUT_ATTACK~ to cut. {4 - cuts} corners left.");
            if (!Game.IsControlJustPressed(GTA.Control.Attack) || ++cuts < 4) return;
            AddValue(50000);
            Finish();
        }
    }
}
