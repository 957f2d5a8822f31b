/*
 * Runs the closing stages of a casino heist: looting the vault against a countdown, leaving
 * through the staff lobby, a paired walk-through animation, an escape cutscene, delivery to a
 * buyer and a payout cutscene. Every handler is meant to be polled. The first call lazily creates
 * its blip, vehicle or scene, and later calls advance the shared FinaleIndex once the goal is met,
 * so the next stage's handler takes over. The two cutscene handlers keep their own step counters
 * and move at most one step per call. Several steps block inside a call with Wait(0) loops until a
 * fade or marker fade-out finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Graphics;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Scaleform;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using static GTA.Control;
using static GTA.Game;
using static GTA.World;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        #region Objectives

        /// <summary>
        /// The first call only creates the yellow exit blip and stops the gas particle effects.
        /// Later calls do the tracking. The blip is shown, and the exit can be reached, only while
        /// ChangeLevelObjective(Interiors[1]) returns true. Otherwise the blip is hidden with alpha
        /// 0, but the subtitle stays up.
        /// </summary>
        public void ExitCasinoObjective()
        {
            if (ExitBlip == null)
            {
                ExitBlip = CreateBlip(ExitCasinoPosition);
                ExitBlip.Sprite = BlipSprite.Standard;
                ExitBlip.Color = BlipColor.Yellow;
                StopGasPtfxEffects();
            }
            else if (ExitBlip.Exists())
            {
                string label = "Exit the Casino via the ~y~Staff Lobby.";

                if (ChangeLevelObjective(Interiors[1]))
                {
                    // Keeps a fake five-star wanted level showing on every call while on the right
                    // level. The escape cutscene handler later swaps it for a real one.
                    if (Function.Call<int>(Hash.GET_FAKE_WANTED_LEVEL) != 5)
                        Function.Call(Hash.SET_FAKE_WANTED_LEVEL, 5);

                    if (ExitBlip.Alpha != 255)
                        ExitBlip.Alpha = 255;

                    // The player must be within 3 units of the exit and ScriptCasinoBlackout must
                    // be false. During a blackout the marker and subtitle stay up and nothing
                    // advances.
                    if (Game.Player.Character.Position.DistanceTo(ExitCasinoPosition) < 3f && !ScriptCasinoBlackout)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 0);
                        ExitBlip.Delete();
                        ExitBlip = null;
                        // HUD and radar stay hidden from here until step 3 of NooseCutsceneControl
                        // turns them back on.
                        Function.Call(Hash.DISPLAY_HUD, false);
                        Function.Call(Hash.DISPLAY_RADAR, false);

                        // Blocks the script while the marker fades out. Alpha goes 255, 247, … 7
                        // in steps of 8, which is 32 frames, and then the loop stops before
                        // reaching zero or below.
                        for (int i = 255; i > 0; i -= 8)
                        {
                            DrawMarker(MarkerType.VerticalCylinder, ExitCasinoPosition, Vector3.Zero, Vector3.Zero, new Vector3(1f, 1f, 1f),
                                Color.FromArgb(i, 240, 200, 80));

                            Wait(0);
                        }

                        FinaleIndex++;
                    }
                    else
                    {
                        Screen.ShowSubtitle(label);
                        DrawMarker(MarkerType.VerticalCylinder, ExitCasinoPosition, Vector3.Zero, Vector3.Zero, new Vector3(1f, 1f, 1f),
                            Color.FromArgb(255, 240, 200, 80));
                    }
                }
                else
                {
                    Screen.ShowSubtitle(label);
                    if (ExitBlip.Alpha != 0)
                        ExitBlip.Alpha = 0;
                }
            }
        }

        /// <summary>
        /// Returns false until the animation dictionary has loaded, so the caller must keep calling
        /// it. It returns true only after the scene, its camera and both peds have been started.
        /// WaitExitCasinoHinge depends on HingeScene being set here.
        /// </summary>
        public bool ExitCasinoHinge()
        {
            Extensions.RequestAnimDict(AnimDicts[9]);
            if (Extensions.HasAnimDictLoaded(AnimDicts[9]))
            {
                HingeScene = new SynchronizedScene(ExitCasinoStaffLobbyHingePosition, ExitCasinoStaffLobbyHingeRotation);
                HingeScene.Generate(2000);
                HingeScene.PlayCam(AnimDicts[9], "walk_cam_left");
                HingeScene.PlayPed(Game.Player.Character, AnimDicts[9], "walk_player1");
                HingeScene.PlayPed(Belle, AnimDicts[9], "walk_player2");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing while HingeScene is null or still playing. When the scene ends, the screen
        /// fades to black, and the wait blocks until fully faded so the cleanup and task clearing
        /// are hidden. The screen is left faded out for the next stage.
        /// </summary>
        public void WaitExitCasinoHinge()
        {
            if (HingeScene != null && HingeScene.IsFinished)
            {
                if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                    Screen.FadeOut(500);

                // Blocks the script until the fade-out started above (or one already running)
                // completes.
                while (!Screen.IsFadedOut)
                    Wait(0);

                Extensions.RemoveAnimDict(AnimDicts[9]);
                HingeScene.Dispose();
                HingeScene = null;
                Game.Player.Character.Task.ClearAll();
                if (Belle != null && Belle.Exists()) Belle.Task.ClearAll();
                FinaleIndex++;
            }
        }

        #endregion

        #region Controls

        /// <summary>
        /// A step machine driven by NooseCutsceneControlIndex. Step 0 loads and starts the
        /// cutscene. Step 1 fades in. Step 2 fades out near the end. Step 3 cleans up, places the
        /// player outside with a real wanted level and hands on via FinaleIndex. Each call runs
        /// only the current step.
        /// </summary>
        public void NooseCutsceneControl()
        {
            // How many milliseconds before the end of the cutscene step 2 starts fading out.
            int cutscene_passcut_timer = 500;
            switch (NooseCutsceneControlIndex)
            {
                case 0:
                    // Alerted picks which of the two escape cutscenes plays. The request is
                    // repeated on every call until it has loaded.
                    string cutscene_name = Alerted ? "HS3F_ALL_ESC" : "HS3F_ALL_ESC_B";
                    Function.Call(Hash.REQUEST_CUTSCENE, cutscene_name, 8);

                    if (Function.Call<bool>(Hash.HAS_THIS_CUTSCENE_LOADED, cutscene_name))
                    {
                        Function.Call(Hash.START_CUTSCENE, 8);
                        NooseCutsceneControlIndex++;
                    }

                    break;
                case 1:
                    // Waits until the cutscene has run for more than 500 ms before fading in. This
                    // lifts the black screen left by WaitExitCasinoHinge once the cutscene is on
                    // screen.
                    if (Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING) && Function.Call<int>(Hash.GET_CUTSCENE_TIME) > 500)
                    {
                        if (!Screen.IsFadingIn && !Screen.IsFadedIn)
                            Screen.FadeIn(500);

                        NooseCutsceneControlIndex++;
                    }

                    break;
                case 2:
                    DisableControlThisFrame(SkipCutscene);
                    // Skipping is disabled for the whole cutscene. With a total length of 60000
                    // ms, the fade-out starts once the time passes 59500.
                    if (Function.Call<int>(Hash.GET_CUTSCENE_TIME) > Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - cutscene_passcut_timer)
                    {
                        if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                            Screen.FadeOut(500);

                        NooseCutsceneControlIndex++;
                    }

                    break;
                case 3:
                    // Waits for both the fade-out and the end of the cutscene, so the teleport and
                    // cleanup below happen behind a black screen.
                    if (Screen.IsFadedOut && !Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING))
                    {
                        Function.Call(Hash.REMOVE_CUTSCENE);
                        EnemyHandler.Dispose();

                        Extensions.ReleaseNamedScriptAudioBank(ScriptAudioBanks[2]);
                        Extensions.ReleaseNamedScriptAudioBank(ScriptAudioBanks[3]);

                        Game.Player.Character.Task.ClearAllImmediately();
                        // Player control is off while the player and Belle are moved and the
                        // screen fades back in. It is restored only after the blocking fade-in
                        // loop.
                        Game.Player.SetControlState(false);

                        Extensions.SetPlayerPedLocation(new Vector3(981.6698f, 21.9181f, 80.9903f), -120f, true);
                        if (Belle != null && Belle.Exists())
                        {
                            Belle.PositionNoOffset = new Vector3(981.6698f, 21.9181f, 80.9903f);
                            Belle.Heading = -120f;
                            Belle.AllowsFreezeWaitingOnCollision = true;
                            // Freezing while waiting on collision keeps Belle in place at the new
                            // spot until the ground there has loaded.
                            Belle.SetShouldFreezeWaitingOnCollision(true);
                        }

                        Function.Call(Hash.SET_FAKE_WANTED_LEVEL, 0);

                        // Replaces the fake five stars from ExitCasinoObjective with a real
                        // five-star wanted level, applied at once. Respawn.ReturnWantedLevel is
                        // set to match.
                        Function.Call(Hash.SET_PLAYER_WANTED_LEVEL, Function.Call<int>(Hash.PLAYER_ID), 5, false);
                        Function.Call(Hash.SET_PLAYER_WANTED_LEVEL_NOW, Function.Call<int>(Hash.PLAYER_ID), false);

                        Respawn.ReturnWantedLevel = 5;

                        GameplayCamera.RelativeHeading = 0f;
                        GameplayCamera.RelativePitch = 1f;

                        if (!Screen.IsFadingIn && !Screen.IsFadedIn)
                            Screen.FadeIn(500);

                        while (!Screen.IsFadedIn)
                            Wait(0);

                        Game.Player.SetControlState(true);
                        Function.Call(Hash.DISPLAY_HUD, true);
                        Function.Call(Hash.DISPLAY_RADAR, true);

                        FinaleIndex++;
                    }

                    break;
            }
        }

        /// <summary>
        /// The buyer's Tahoma is spawned on the first call and told to halt on later calls whenever
        /// it isn't already halting. The delivery blip works the same way: created first, then
        /// updated.
        /// </summary>
        public void DeliverToBuyerControl()
        {
            if (BuyerVehicle == null)
            {
                BuyerVehicle = CreateVehicle(VehicleHash.Tahoma, new Vector3(-598f, 5301.952f, 70.1273f), 150f);
            }
            else if (BuyerVehicle.Exists() && !BuyerVehicle.IsBeingBroughtToHalt)
            {
                BuyerVehicle.BringToHalt();
            }

            if (DeliverToBuyerBlip == null)
            {
                DeliverToBuyerBlip = CreateBlip(DeliverToBuyerCheckpointPosition);
                DeliverToBuyerBlip.Sprite = BlipSprite.Standard;
                DeliverToBuyerBlip.Color = BlipColor.Yellow;
            }
            else if (DeliverToBuyerBlip.Exists())
            {
                // While any wanted level remains, the blip and its route are hidden and the player
                // is told to lose the cops. Delivery cannot finish until the level is zero.
                if (Game.Player.Wanted.WantedLevel > 0)
                {
                    Screen.ShowSubtitle("Lose the Cops.");
                    if (DeliverToBuyerBlip.Alpha != 0)
                        DeliverToBuyerBlip.Alpha = 0;

                    if (DeliverToBuyerBlip.ShowRoute)
                        DeliverToBuyerBlip.ShowRoute = false;
                }
                else
                {
                    if (DeliverToBuyerBlip.Alpha != 255)
                        DeliverToBuyerBlip.Alpha = 255;
                    if (!DeliverToBuyerBlip.ShowRoute)
                        DeliverToBuyerBlip.ShowRoute = true;

                    // Delivery triggers within 10 units, a looser radius than the 3 units used for
                    // the casino exit, matching the larger 5×5 marker.
                    if (Game.Player.Character.Position.DistanceTo(DeliverToBuyerCheckpointPosition) < 10f)
                    {
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 0);
                        DeliverToBuyerBlip.Delete();
                        DeliverToBuyerBlip = null;
                        Function.Call(Hash.DISPLAY_HUD, false);
                        Function.Call(Hash.DISPLAY_RADAR, false);

                        if (Game.Player.Character.IsInVehicle())
                        {
                            Vehicle player_vehicle = Game.Player.Character.CurrentVehicle;
                            player_vehicle.BringToHalt(3f);
                            // Kept so BuyerCutsceneControl can hide this vehicle during the
                            // cutscene and put the player back in it afterwards.
                            PreviousCurrentVehicle = player_vehicle;
                        }

                        for (int i = 255; i > 0; i -= 8)
                        {
                            DrawMarker(MarkerType.VerticalCylinder, DeliverToBuyerCheckpointPosition, Vector3.Zero, Vector3.Zero,
                                new Vector3(5f, 5f, 1f), Color.FromArgb(i, 240, 200, 80));
                            Wait(0);
                        }

                        FinaleIndex++;
                    }
                    else
                    {
                        Screen.ShowSubtitle("Deliver the ~g~loot ~w~to the ~y~buyer.");
                        DrawMarker(MarkerType.VerticalCylinder, DeliverToBuyerCheckpointPosition, Vector3.Zero, Vector3.Zero,
                            new Vector3(5f, 5f, 1f), Color.FromArgb(255, 240, 200, 80));
                    }
                }
            }
        }

        /// <summary>
        /// A two-step machine driven by BuyerCutsceneControlIndex. Step 0 sets up and starts the
        /// buyer cutscene. Step 1 runs one-time work during playback, then pays out and calls
        /// CleanUp once the last 500 ms are reached.
        /// </summary>
        public void BuyerCutsceneControl()
        {
            string cutscene_name = "HS3F_ALL_DRP3";
            int cutscene_passcut_timer = 500;

            string scaleform_name = "HeistCelebPass";
            string audio_ref = "HEIST_STATS_SCREEN_START";
            switch (BuyerCutsceneControlIndex)
            {
                case 0:
                    Function.Call(Hash.REQUEST_CUTSCENE, cutscene_name, 8);

                    // Needs both the cutscene loaded and the celebration music event prepared
                    // before anything is set up. Until then the request is repeated on each call.
                    if (Function.Call<bool>(Hash.HAS_THIS_CUTSCENE_LOADED, cutscene_name) && Function.Call<bool>(Hash.PREPARE_MUSIC_EVENT, audio_ref))
                    {
                        // Setup Cutscene
                        BagManager.RemoveBag(Game.Player.Character);
                        CutsceneTools.PlayerPedModelSet();
                        CutsceneTools.InitCutscenePedCompArrays();
                        CutsceneTools.SetPedOutfitCutscene("MP_1", Game.Player.Character);
                        CutsceneTools.SetPedOutfitCutscene("MP_2", Belle);
                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Game.Player.Character, "MP_1", 0, 0, 64);
                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Belle, "MP_2", 0, 0, 64);
                        // MP_3 and MP_4 are registered with no entity, unlike MP_1 and MP_2, which
                        // are bound to the player and Belle.
                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_3", 3, 0, 64);
                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_4", 3, 0, 64);
                        Function.Call(Hash.START_CUTSCENE_AT_COORDS, DeliverToBuyerCheckpointPosition.X, DeliverToBuyerCheckpointPosition.Y,
                            DeliverToBuyerCheckpointPosition.Z, 8);

                        BuyerCutsceneControlIndex++;
                    }

                    break;
                case 1:
                    if (Function.Call<int>(Hash.GET_CUTSCENE_TIME) < Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - cutscene_passcut_timer)
                    {
                        DisableControlThisFrame(SkipCutscene);

                        // CutsceneInit makes this block run once per playback: restoring the
                        // player model and outfits, hiding the stored vehicle, stopping the score.
                        // It is reset in the else branch so a later run repeats it.
                        if (!CutsceneInit)
                        {
                            CutsceneTools.PlayerPedModelSetBack();
                            CutsceneTools.GetPedOutfitCutscene("MP_1", Game.Player.Character);
                            CutsceneTools.GetPedOutfitCutscene("MP_2", Belle);
                            CutsceneTools.ResetCutscenePedCompArrays();

                            if (PreviousCurrentVehicle != null && PreviousCurrentVehicle.Exists() && PreviousCurrentVehicle.IsVisible)
                                PreviousCurrentVehicle.IsVisible = false;

                            Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");

                            CutsceneInit = true;
                        }
                    }
                    else
                    {
                        CutsceneInit = false;

                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);

                        Function.Call(Hash.ANIMPOSTFX_PLAY, scaleform_name, 0, true);
                        Function.Call(Hash.REMOVE_CUTSCENE);
                        Function.Call(Hash.TRIGGER_MUSIC_EVENT, audio_ref);

                        // If there is no take timer bar, the take is 0 and the payout is 0. The
                        // cast truncates, so a take of 1,234,567 gives 1,111,110 rather than
                        // 1,111,110.3.
                        int base_take = 0;
                        if (TakeTimerBar != null)
                            base_take = TakeTimerBar.Value;

                        int take = (int)(base_take * .9); // Will Earn 90% of the take
                        HeistCelebrationScaleform = new HeistCelebration();
                        HeistCelebrationScaleform.ShowResult("HEIST", "PASSED", string.Empty, 5, new List<HeistCelebration.BigDollarsStep>
                        {
                            new HeistCelebration.BigDollarsStep(base_take, "ACTUAL TAKE", string.Empty,
                                HeistCelebration.BigDollarStepSoundType.EnterSlamDUm),
                            new HeistCelebration.BigDollarsStep(take, "90% CUT OF TAKE", string.Empty,
                                HeistCelebration.BigDollarStepSoundType.EnterFirstDrum),
                            new HeistCelebration.BigDollarsStep(take, "TOTAL CASH EARNED", string.Empty,
                                HeistCelebration.BigDollarStepSoundType.EnterFirstInsideDrum),
                        });

                        HeistCelebrationScaleform = null;

                        Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");

                        if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                            Screen.FadeOut(500);

                        // Blocks until the screen is black before unhiding the stored vehicle and
                        // seating the player as driver, so the swap isn't seen.
                        while (!Screen.IsFadedOut)
                            Wait(0);

                        if (PreviousCurrentVehicle != null && PreviousCurrentVehicle.Exists())
                        {
                            if (PreviousCurrentVehicle.IsBeingBroughtToHalt)
                                PreviousCurrentVehicle.StopBringingToHalt();

                            if (!PreviousCurrentVehicle.IsVisible)
                                PreviousCurrentVehicle.IsVisible = true;

                            Game.Player.Character.SetIntoVehicle(PreviousCurrentVehicle, VehicleSeat.Driver);
                        }

                        if (!Screen.IsFadingIn && !Screen.IsFadedIn)
                            Screen.FadeIn(500);

                        // The money is added after the fade-in has only been started; this call
                        // does not wait for it to finish.
                        Game.Player.Money += take;
                        CleanUp();
                    }

                    break;
            }
        }

        #endregion

        #region Vault

        /// <summary>
        /// Treats the vault as a sphere of radius 28 around VaultCentrePosition. VaultControl uses
        /// this to tell when the player has walked out.
        /// </summary>
        public bool EstIsPlayerPedInsideVault()
        {
            return Game.Player.Character.Position.DistanceTo(VaultCentrePosition) < 28f;
        }

        /// <summary>
        /// Each call unfreezes one large and three small sliding vault doors, each found within 1.5
        /// units of a fixed point. After that, the call handles the looting prompts and then the
        /// countdown. On the first call, the countdown bar is created and every trolley gets a
        /// blip.
        /// </summary>
        public void VaultControl()
        {
            // Door Slides
            int largeDoor =
                Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE, 2533.5598f, -239.6175f, -71.7423f, 1.5f, Extensions.GetHashKey("ch_prop_ch_vault_slide_door_lrg"), false,
                    false, false);
            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, largeDoor))
                Function.Call(Hash.FREEZE_ENTITY_POSITION, largeDoor, false);

            int door = Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE, 2536.1848f, -232.2094f, -71.7423f, 1.5f,
                Extensions.GetHashKey("ch_prop_ch_vault_slide_door_sm"), false, false, false);
            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, door))
                Function.Call(Hash.FREEZE_ENTITY_POSITION, door, false);

            int door2 = Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE, 2536.1836f, -244.8697f, -71.7423f, 1.5f,
                Extensions.GetHashKey("ch_prop_ch_vault_slide_door_sm"), false, false, false);
            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, door2))
                Function.Call(Hash.FREEZE_ENTITY_POSITION, door2, false);

            int door3 = Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE, 2514.6958f, -253.6722f, -71.7423f, 1.5f,
                Extensions.GetHashKey("ch_prop_ch_vault_slide_door_sm"), false, false, false);
            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, door3))
                Function.Call(Hash.FREEZE_ENTITY_POSITION, door3, false);

            // The prompts are skipped when VaultTrollies is null or empty, which is the state
            // after the player has left the vault below.
            if (VaultTrollies?.Count > 0)
            {
                // Looting just one trolley is enough to unlock leaving. The exit blip is created
                // on one call and checked on the next.
                if (VaultTrollies.Any(p => p.IsLooted))
                {
                    if (LeaveVaultBlip == null)
                    {
                        LeaveVaultBlip = CreateBlip(ExitVaultPosition);
                        LeaveVaultBlip.Sprite = BlipSprite.Standard;
                        LeaveVaultBlip.Color = BlipColor.Yellow;
                    }
                    else if (LeaveVaultBlip.Exists())
                    {
                        // Leaving the 28-unit radius removes the countdown bar, the trolley blips
                        // and the exit blip. It clears and nulls the trolley list, sets
                        // AlreadyLeftVaultOnce and advances FinaleIndex.
                        if (!EstIsPlayerPedInsideVault())
                        {
                            // Disposals
                            TimerBarPool.Remove(TimeLeftTimerBar);
                            if (VaultTrollies?.Count > 0)
                            {
                                foreach (TrollyGrab trolly in VaultTrollies) trolly?.RemoveBlip();
                                VaultTrollies.Clear();
                                VaultTrollies = null;
                            }

                            LeaveVaultBlip?.Delete();
                            LeaveVaultBlip = null;

                            string helptxt = "If you re-enter the vault the nerve agent will be released and the alarms will be triggered.";
                            // The warning drops the alarm clause when Alerted is already true,
                            // since the alarms have already gone off.
                            if (Alerted)
                                helptxt = "If you re-enter the vault the nerve agent will be released.";
                            Screen.ShowHelpText(helptxt, 8000);

                            AlreadyLeftVaultOnce = true;
                            FinaleIndex++;
                        }

                        Screen.ShowSubtitle("Continue ~g~looting ~w~or leave the ~y~vault.");
                    }
                }
                else
                {
                    Screen.ShowSubtitle("Grab the ~g~loot.");
                }
            }

            if (!AddedTimeLeftTimerBar)
            {
                // The countdown is 4 minutes, or 2 minutes when Alerted is true. For example,
                // Alerted gives 60000 × 2 = 120000 ms.
                int base_time = Alerted ? 2 : 4;
                TimeLeftTimerBar = new CountdownTimerBar("TIME", 60000 * base_time);

                TimerBarPool.Add(TimeLeftTimerBar);

                if (VaultTrollies?.Count > 0)
                {
                    foreach (TrollyGrab trolly in VaultTrollies)
                        if (trolly != null)
                        {
                            int index = VaultTrollies.IndexOf(trolly);
                            // Each trolley's sprite comes from its list position: index 0 gets
                            // sprite 535 and index 2 gets 537.
                            trolly.GiveBlip((BlipSprite)(535 + index), BlipColor.Green, "Loot", 1f, true);
                        }
                }

                AddedTimeLeftTimerBar = true;
            }
            else
            {
                // The remaining milliseconds are split into minutes and seconds. The bar turns red
                // for the last 10 seconds, from 0:10 down to 0:00.
                TimeSpan time = TimeSpan.FromMilliseconds(TimeLeftTimerBar.VariableTimer.Counter);
                if (time.Minutes == 0 && time.Seconds <= 10)
                {
                    TimeLeftTimerBar.TitleColour = Color.FromArgb(224, 50, 50);
                    TimeLeftTimerBar.OverlayColour = Color.FromArgb(224, 50, 50);
                }

                // At 0:00 the nerve agent message is shown. SetOffPoisonGas makes it show once,
                // even though this branch keeps running on later calls.
                if (time.Minutes == 0 && time.Seconds == 0 && !SetOffPoisonGas)
                {
                    Screen.ShowHelpText("The nerve agent has been released, leave the vault.", 8000);
                    SetOffPoisonGas = true;
                }
            }
        }

        #endregion
    }
}
