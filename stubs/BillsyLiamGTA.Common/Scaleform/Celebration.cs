// Replacement for the helper library's celebration scaleforms: each screen's texts and amounts are printed.
using System.Collections.Generic;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Scaleform
{
    public class Celebration
    {
        public enum Textures { GoldMedal }

        private bool shown;

        public void ShowIntro(string title, string subtitle, string mode, int seconds, string colour, string textColour, Textures texture)
        {
            shown = true;
            Sim.Print("celebration", $"{title} | {subtitle}" + (string.IsNullOrEmpty(mode) ? "" : $" | {mode}") + $" ({texture}, {colour}, {seconds} s)");
        }

        public void DisposeAll()
        {
            if (shown) Sim.Print("celebration", "closed");
            shown = false;
        }
    }

    public class HeistCelebration
    {
        public enum BigDollarStepSoundType { EnterSlamDUm, EnterFirstDrum, EnterFirstInsideDrum }

        public struct BigDollarsStep
        {
            public int Amount;
            public string Title, Subtitle;
            public BigDollarStepSoundType Sound;

            public BigDollarsStep(int amount, string title, string subtitle, BigDollarStepSoundType sound)
            {
                Amount = amount;
                Title = title;
                Subtitle = subtitle;
                Sound = sound;
            }
        }

        private bool shown;

        public void ShowResult(string title, string result, string subtitle, int seconds, List<BigDollarsStep> steps)
        {
            shown = true;
            Sim.Print("celebration", $"{title} {result}" + (string.IsNullOrEmpty(subtitle) ? "" : $" | {subtitle}"));
            foreach (BigDollarsStep step in steps) Sim.Print("celebration", $"{step.Title} ${step.Amount:N0}");
        }

        public void DisposeAll()
        {
            if (shown) Sim.Print("celebration", "closed");
            shown = false;
        }
    }
}
