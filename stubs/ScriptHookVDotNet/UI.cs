// Stand-in for ScriptHookVDotNet's GTA.UI: what the screen shows is kept as state and printed when it changes.
using GTA.StandIn;

namespace GTA.UI
{
    public static class Screen
    {
        public static void ShowSubtitle(string message, int duration = 2500) => Sim.Subtitle(message, duration);
        public static void ShowHelpTextThisFrame(string helpText) => Sim.Help(helpText, 0, true);
        /// <summary>
        /// Unlike ScriptHookVDotNet, this stub ignores beep and looped.
        /// </summary>
        public static void ShowHelpText(string helpText, int duration = -1, bool beep = true, bool looped = false) => Sim.Help(helpText, duration, false);
        public static void ClearHelpText() => Sim.ClearHelp();
        public static bool IsHelpTextDisplayed => Sim.State.HelpText != null;

        public static bool IsFadedIn => !Sim.State.FadeOut && Sim.State.GameTime >= Sim.State.FadeEnd;
        public static bool IsFadedOut => Sim.State.FadeOut && Sim.State.GameTime >= Sim.State.FadeEnd;
        public static bool IsFadingIn => !Sim.State.FadeOut && Sim.State.GameTime < Sim.State.FadeEnd;
        public static bool IsFadingOut => Sim.State.FadeOut && Sim.State.GameTime < Sim.State.FadeEnd;
        public static void FadeIn(int time) => Sim.Fade(false, time);
        public static void FadeOut(int time) => Sim.Fade(true, time);
    }

    public static class LoadingPrompt
    {
        public static bool IsActive => Sim.State.LoadingText != null;

        /// <summary>
        /// Unlike ScriptHookVDotNet, this stub ignores the spinner type.
        /// </summary>
        public static void Show(string loadingText, LoadingSpinnerType spinnerType = LoadingSpinnerType.RegularClockwise)
        {
            Sim.State.LoadingText = loadingText;
            Sim.Print("loading", loadingText);
        }

        public static void Hide()
        {
            Sim.State.LoadingText = null;
            Sim.Print("loading", "hidden");
        }
    }

    public enum LoadingSpinnerType { Clockwise1 = 1, Clockwise2, Clockwise3, SocialClubSaving, RegularClockwise }

    public enum HudColor { Blue = 9, Purple = 21 }
}
