// Replacement for the helper library's timer bars: the pool draws its bars each frame, printed when a bar changes.
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars
{
    public abstract class TimerBarBase
    {
        protected TimerBarBase(string title) { Title = title; }

        public string Title { get; }
        public Color TitleColour { get; set; } = Color.White;
        public Color OverlayColour { get; set; } = Color.Empty;

        /// <summary>What the bar shows on the right, as drawn this frame.</summary>
        public abstract string Text { get; }

        internal virtual string Drawn => TitleColour.ToArgb() == Color.White.ToArgb() ? Text : $"{Text} title {Rgb(TitleColour)}";

        internal static string Rgb(Color c) => $"rgb({c.R},{c.G},{c.B})";
    }

    public class NumberTimerBar : TimerBarBase
    {
        private readonly bool money;

        public NumberTimerBar(string title, bool money) : base(title) { this.money = money; }

        public int Value { get; set; }
        public Color NumberColor { get; set; } = Color.White;

        public override string Text => money ? $"${Value:N0}" : Value.ToString();
        internal override string Drawn => NumberColor.ToArgb() == Color.White.ToArgb() ? base.Drawn : $"{base.Drawn} number {Rgb(NumberColor)}";
    }

    /// <summary>The time left, counted down in game time from when the bar is made.</summary>
    public class VariableTimer
    {
        private readonly int duration, started;

        internal VariableTimer(int ms)
        {
            duration = ms;
            started = Game.GameTime;
        }

        public int Counter => Math.Max(0, duration - (Game.GameTime - started));
    }

    public class CountdownTimerBar : TimerBarBase
    {
        public CountdownTimerBar(string title, int ms) : base(title) { VariableTimer = new VariableTimer(ms); }

        public VariableTimer VariableTimer { get; }

        public override string Text => TimeSpan.FromMilliseconds(VariableTimer.Counter).ToString(@"m\:ss");
    }

    public class TimerBarPool : Script
    {
        private static readonly List<TimerBarBase> Bars = new List<TimerBarBase>();
        private static readonly Dictionary<TimerBarBase, string> Shown = new Dictionary<TimerBarBase, string>();

        public TimerBarPool()
        {
            Bars.Clear();
            Shown.Clear();
            Tick += (s, e) => Draw();
        }

        public static void Add(TimerBarBase bar)
        {
            if (!Bars.Contains(bar)) Bars.Add(bar);
        }

        public static void Remove(TimerBarBase bar)
        {
            if (Bars.Remove(bar) && Shown.Remove(bar)) Sim.Print("timer bar", $"{bar.Title} removed");
        }

        private static void Draw()
        {
            foreach (TimerBarBase bar in Bars)
            {
                string drawn = bar.Drawn;
                if (Shown.TryGetValue(bar, out string last) && last == drawn) continue;
                Shown[bar] = drawn;
                Sim.Print("timer bar", $"{bar.Title} {drawn}");
            }
        }
    }
}
