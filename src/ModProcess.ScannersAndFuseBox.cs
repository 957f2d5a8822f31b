using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Elements;

using System;
using System.Runtime;

using System.Drawing;

using System.Linq;
using System.Diagnostics;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        private void ProcessFingerprintScanners()
        {
            // The null-conditional yields null for a missing list, and null > 0 is false, so a
            // null or empty list skips all scanner work.
            if (lFingerprintScanners?.Count > 0)
            {
                // Get how many fingerprint scanners have been used to get a way out
                var UsedFingerprintScanners = lFingerprintScanners.Where(p => p != null && !p.CanBeUsed).ToList();

                // We need only 3 of those, so calculate how many thermal charges we need
                int ThermalChargesRemaining = 3 - UsedFingerprintScanners.Count;

                // Update number timer bar
                if (ThermalChargesBar != null)
                {
                    // Red marks zero, the point at which the first scanner switches back to the
                    // Concierge type for the loud approaches.
                    ThermalChargesBar.NumberColor = ThermalChargesRemaining == 0 ? Color.Red : Color.White;
                    // The value goes negative if more than three scanners have been used; nothing
                    // here clamps it.
                    ThermalChargesBar.Value = ThermalChargesRemaining;
                }

                // Go through all fingerprint scanners and process accordingly
                foreach (var Scanner in lFingerprintScanners)
                {
                    if (Scanner != null)
                    {
                        // Approach logic
                        switch (Approach)
                        {
                            // Heavy Gunman or Aggressive Impact
                            case Approaches.MainEntrance: case Approaches.Sewer:

                                // While thermal charges are still required, set the first fingerprint scanner
                                // to the Heist type, otherwise set it to the Concierge type
                                if (ThermalChargesRemaining > 0 && Scanner.Type != FingerprintScannerType.Heist &&
                                    Scanner.Index == 0)
                                {
                                    // Only the scanner with Index 0 is retyped, and only when its
                                    // type differs, so the assignment happens once per change
                                    // rather than every tick.
                                    Scanner.Type = FingerprintScannerType.Heist;
                                }
                                else if (ThermalChargesRemaining == 0 && Scanner.Type != FingerprintScannerType.Concierge &&
                                    Scanner.Index == 0)
                                {
                                    Scanner.Type = FingerprintScannerType.Concierge;
                                }
                                break;
                        }

                        // Update
                        Scanner.Update();
                    }
                }
            }
        }

        private void ProcessFuseBox()
        {
            // UsePowerBoxIndex drives a one-way sequence: 0 waits for the prompt, 1 waits for the
            // walk, 2 waits for the animation, 3 waits for backup power, and -1 or any other value
            // does nothing.
            switch (UsePowerBoxIndex)
            {
                default:
                    return;

                case 0:
                    // The request repeats every tick until the dictionary and the audio bank are
                    // both loaded; no prompt is shown before then.
                    Extensions.RequestAnimDict(AnimDicts[10]);
                    if (Extensions.HasAnimDictLoaded(AnimDicts[10]) &&
                        Extensions.RequestMissionAudioBank(ScriptAudioBanks[0], false))
                    {
                        if (PowerBox != null && PowerBox.Exists())
                        {
                            Vector3 AnimInitialOffsetPosition = Extensions.GetAnimInitialOffsetPosition(AnimDicts[10],
                                "switch_on", PowerBox.Position, PowerBox.Rotation);

                            Vector3 AnimInitialOffsetRotation = Extensions.GetAnimInitialOffsetRotation(AnimDicts[10],
                                "switch_on", PowerBox.Position, PowerBox.Rotation);

                            // The prompt appears only within 1 metre of the animation's start
                            // point, not of the box itself, so the walk in the next step stays
                            // short.
                            Vector3 Player = Game.Player.Character.Position;

                            if (Player.DistanceTo(AnimInitialOffsetPosition) < 1f)
                            {
                                // Inform player they can do something
                                Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to shut off the power.");

                                // Check if interaction key is pressed
                                if (Game.IsControlJustPressed(GTA.Control.Context))
                                {
                                    // Clear help text
                                    Screen.ClearHelpText();

                                    // Lock player controls
                                    Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);

                                    // Override the movement mode
                                    Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE, Function.Call<int>(Hash.PLAYER_ID),
                                        "DEFAULT_ACTION");

                                    // Walk the player to the start of the animation
                                    Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, Game.Player.Character,
                                        AnimInitialOffsetPosition.X, AnimInitialOffsetPosition.Y,
                                        AnimInitialOffsetPosition.Z, 1f, 20000, AnimInitialOffsetRotation.Z, 0.75f);

                                    // The step advances right after the walk is issued; the next
                                    // step polls for that same task to finish.
                                    UsePowerBoxIndex++;
                                }
                            }
                        }
                    }
                    break;

                // If the walk never reaches Finished the sequence stays here with player
                // controls still locked.
                case 1:
                    // Check if the first part of our main task is complete
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Game.Player.Character, 
                        Extensions.GetHashKey("SCRIPT_TASK_GO_STRAIGHT_TO_COORD")) ==
                        (int)ScriptTaskStatus.Finished)
                    {
                        // Play 'Switch On' animation
                        UsePowerBoxScene = new SynchronizedScene(PowerBox);
                        // The scene is created before either actor is added, so the player and the
                        // box share one scene and stay in sync.
                        UsePowerBoxScene.Generate(2000);
                        UsePowerBoxScene.PlayPed(Game.Player.Character, AnimDicts[10], "switch_on", 8f, 8f,
                            SynchronizedScene.PlaybackFlags.UseMoverExtraction, SynchronizedScene.RagdollBlockingFlags.None,
                            1.1488461e+09f);
                        UsePowerBoxScene.PlayEntity(PowerBox, AnimDicts[10], "switch_on_box", 8f, 8f,
                            SynchronizedScene.PlaybackFlags.None, 1.1488461e+09f);

                        // Progress to next step
                        UsePowerBoxIndex++;
                    }
                    break;

                case 2:
                    // Continue animation until complete
                    if (UsePowerBoxScene != null && UsePowerBoxScene.IsRunning && UsePowerBoxScene.Phase > 0.999f)
                    {
                        // Release controls to player
                        Game.Player.SetControlState(true);

                        // Clear tasks for player
                        Game.Player.Character.Task.ClearAll();
                        // The dictionary and audio bank are released only after the scene
                        // finishes, because the animation needs them until then.
                        Extensions.RemoveAnimDict(AnimDicts[10]);
                        Extensions.ReleaseNamedScriptAudioBank(ScriptAudioBanks[0]);

                        // The scene is disposed and nulled here so the case 2 check cannot pass
                        // again on a stale scene.
                        UsePowerBoxScene.Dispose();
                        UsePowerBoxScene = null;

                        // Enable the casino blackout
                        SetCasinoBlackout(true, true);

                        // Mess with enemies cone of vision temporarily
                        foreach (var NPC in EnemyHandler.ToList())
                        {
                            // Guards are checked for existence and life each time because the
                            // enemy list can hold removed or dead peds.
                            if (NPC != null && NPC.Handle != null && NPC.Handle.Exists() &&
                                NPC.Handle.IsAlive)
                            {
                                // Halving scales whatever each guard has at this moment; only
                                // guards alive and existing now are affected, so later arrivals
                                // keep full vision.
                                NPC.Handle.SeeingRange *= 0.5f;
                                NPC.Handle.VisualFieldPeripheralRange *= 0.5f;
                            }
                        }

                        // Show player some information
                        UsedPowerBoxGameTime = Game.GameTime;
                        Screen.ShowHelpText("Keep in mind after 2 minutes, the Casino's backup generator will come" +
                            " back online. For now, the guards cone of vision has heavily been impacted.",
                            8000, true, false);

                        // Progress to next step
                        UsePowerBoxIndex++;
                    }
                    break;

                case 3:
                    // 30000 * 4 is 120000 ms, the two minutes of blackout promised in the help
                    // text; the span is measured in game time from UsedPowerBoxGameTime.
                    if (Game.GameTime - UsedPowerBoxGameTime > (30000 * 4))
                    {
                        // Disable the casino blackout
                        SetCasinoBlackout(false, true);

                        // Reset ped cone of vision
                        foreach (var NPC in EnemyHandler.ToList())
                        {
                            if (NPC != null && NPC.Handle != null && NPC.Handle.Exists() &&
                                NPC.Handle.IsAlive)
                            {
                                // Vision is set to a fixed 7 rather than doubled back, so guards
                                // that were not halved at blackout time end at the same value as
                                // those that were.
                                NPC.Handle.SeeingRange = 7f;
                                NPC.Handle.VisualFieldPeripheralRange = 7f;
                            }
                        }

                        // Complete step
                        UsePowerBoxIndex = -1;
                    }
                    break;
            }
        }
    }
}
