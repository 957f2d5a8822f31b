// Stand-in for ScriptHookVDotNet's Script, Game, Player and Audio: scripts are ticked by the stand-in game's frame loop.
using System;
using GTA.StandIn;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event EventHandler Aborted;

        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        internal void RaiseAborted() => Aborted?.Invoke(this, EventArgs.Empty);

        /// <summary>Runs world frames until ms of game time have passed (at least one), ticking every other script.</summary>
        public static void Wait(int ms) => Sim.WaitFrames(ms);

        public static void Yield() => Sim.WaitFrames(0);
    }

    public static class Game
    {
        public static Player Player => Sim.State.Player;
        public static int GameTime => Sim.State.GameTime;
        public static float LastFrameTime => Sim.FrameMs / 1000f;
        public static bool IsControlJustPressed(Control control) =>
            Sim.State.JustPressed.Contains(control) && !Sim.State.DisabledControls.Contains(control);
        public static void DisableControlThisFrame(Control control) => Sim.State.DisabledControls.Add(control);
    }

    public sealed class Player
    {
        private int money;
        internal bool controlOn = true;

        internal Player() { }

        public Ped Character { get; internal set; }
        public Wanted Wanted { get; } = new Wanted();

        public int Money
        {
            get => money;
            set
            {
                if (value != money) Sim.Print("money", $"{money} -> {value}");
                money = value;
            }
        }

        public bool CanSwitchWeapons { set => Character.CanSwitchWeapons = value; }

        /// <summary>
        /// The flags argument is ignored in this stub, which only stores the on/off state, while
        /// ScriptHookVDotNet passes the flags to the game's player-control native.
        /// </summary>
        public void SetControlState(bool setControlOn, SetPlayerControlFlags flags = SetPlayerControlFlags.None) => controlOn = setControlOn;
    }

    public sealed class Wanted
    {
        private int level;

        public int WantedLevel
        {
            get => level;
            internal set
            {
                if (value != level) Sim.Print("wanted", $"{level} -> {value}");
                level = value;
            }
        }
    }

    public static class Audio
    {
        public static void SetAudioFlag(AudioFlags flag, bool toggle)
        {
            if (toggle) Sim.State.AudioFlags.Add(flag);
            else Sim.State.AudioFlags.Remove(flag);
        }
    }
}
