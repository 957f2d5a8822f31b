/*
 * Returns the heist mod to a neutral state between runs. It zeroes step counters, timers and
 * flags, and deletes the blips, cameras, peds, props and vehicles the run created. It disposes the
 * scenes, minigames, rappels and scaleforms, and gives the player back visibility, collision,
 * control, a clear wanted level, and the outfit and weapons saved earlier. Entity fields are
 * checked for null and existence before deletion and then set to null, so handles that were never
 * created or are already gone are skipped. Order matters: Approach is reset before the cutscene
 * loop that walks every approach, and audio and weather are restored last.
 */
using System;
using System.Collections.Generic;
using DorbeRex.Particles;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Player;
using BillsyLiamGTA.Common.SHVDN.Scaleform;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Control = GTA.Control;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        #region Methods

        /// <summary>
        /// Marked unsafe because the drill scaleform handle is passed by address to the native that
        /// releases it further down.
        /// </summary>
        public unsafe void CleanUp()
        {
            #region Reset variables

            // Step counters return to 0 so the next run starts from its first stage instead of
            // resuming where this one stopped.
            Index = 0;

            FinaleIndex = 0;

            // The intro cutscene loop near the end no longer depends on this field, because it
            // walks every enum value itself.
            Approach = Approaches.Invalid;

            TriggeredActionScore = false;

            Alerted = false;

            HasTransToStaffLobby = false;

            ToBasementObjective = false;

            CashRoomPushButtonIndex = 0;

            // The door value, its elapsed and opened game times, and the two sound flags are reset
            // together. A later run then sees a closed door with no timing in progress, and the
            // opening and closing sounds can be triggered again.
            CashRoomVaultDoor = 0;
            CashRoomVaultDoorElapsed = 0;
            CashRoomVaultDoorOpenedGameTime = 0;
            CashRoomVaultDoorOpeningSound = false;
            CashRoomVaultDoorClosingSound = false;
            ExitingCashRoomVault = false;

            CashRoomDoorButtonSound = false;

            MantrapSwipeIndex = 0;
            SwipedMantrapGameTime = 0;
            UnlockedMantrap = false;

            PlantLeftVaultExplosiveIndex = 0;
            PlantRightVaultExplosiveIndex = 0;

            UsePowerBoxIndex = 0;
            UsedPowerBoxGameTime = 0;

            // The blackout is undone only when ScriptCasinoBlackout is set, so SetCasinoBlackout
            // is not called when the flag shows the script never switched it on.
            if (ScriptCasinoBlackout)
            {
                SetCasinoBlackout(false, false);
            }

            WaitForBelleAtVaultGameTime = 0;

            AddedTimeLeftTimerBar = false;

            GasControlIndex = 0;

            AlreadyLeftVaultOnce = false;
            SetOffPoisonGas = false;
            // HazeEvolution goes back to 0 together with the gas flags, so a new gas sequence
            // starts from no haze.
            HazeEvolution = 0;
            GasEffectsTriggered = false;

            ShownNearbyHelpText = false;

            CutsceneInit = false;
            CutsceneShouldSetModelBack = false;

            PrefetchedSrl = false;

            NooseCutsceneControlIndex = 0;
            BuyerCutsceneControlIndex = 0;

            InitializeFinaleGameTime = 0;

            #endregion

            #region GameObjects

            // Doors and interiors are released before the props below are deleted.
            RemoveDoorsFromSystem();
            UnloadInteriors();

            // Scripted camera rendering stops before EntryCam and DrillCam are deleted, so the
            // view is handed back to the gameplay camera first.
            ScriptCameraDirector.StopRendering(false);
            if (EntryCam != null && EntryCam.Exists())
            {
                EntryCam.Delete();
                EntryCam = null;
            }

            if (DrillCam != null && DrillCam.Exists())
            {
                DrillCam.Delete();
                DrillCam = null;
            }

            // A heading of 0 and a pitch of 1 put the gameplay camera back behind the player after
            // any scripted angle.
            GameplayCamera.RelativeHeading = 0.0f;
            GameplayCamera.RelativePitch = 1.0f;
            if (GameplayCamera.IsShaking)
            {
                GameplayCamera.StopShaking();
            }

            #region Blips

            // Each blip follows the same pattern: delete it only if the handle is set and still
            // exists, then null the field so a second pass skips it.
            if (EntryBlip != null && EntryBlip.Exists())
            {
                EntryBlip.Delete();
                EntryBlip = null;
            }

            if (ElevatorBlip != null && ElevatorBlip.Exists())
            {
                ElevatorBlip.Delete();
                ElevatorBlip = null;
            }

            if (StairsBlip != null && StairsBlip.Exists())
            {
                StairsBlip.Delete();
                StairsBlip = null;
            }

            if (OuterMantrapLeftKeypadBlip != null && OuterMantrapLeftKeypadBlip.Exists())
            {
                OuterMantrapLeftKeypadBlip.Delete();
                OuterMantrapLeftKeypadBlip = null;
            }

            if (OuterMantrapRightKeypadBlip != null && OuterMantrapRightKeypadBlip.Exists())
            {
                OuterMantrapRightKeypadBlip.Delete();
                OuterMantrapRightKeypadBlip = null;
            }

            if (InnerMantrapLeftKeypadBlip != null && InnerMantrapLeftKeypadBlip.Exists())
            {
                InnerMantrapLeftKeypadBlip.Delete();
                InnerMantrapLeftKeypadBlip = null;
            }

            if (InnerMantrapRightKeypadBlip != null && InnerMantrapRightKeypadBlip.Exists())
            {
                InnerMantrapRightKeypadBlip.Delete();
                InnerMantrapRightKeypadBlip = null;
            }

            if (EnterMantrapBlip != null && EnterMantrapBlip.Exists())
            {
                EnterMantrapBlip.Delete();
                EnterMantrapBlip = null;
            }

            if (GoToVaultBlip != null && GoToVaultBlip.Exists())
            {
                GoToVaultBlip.Delete();
                GoToVaultBlip = null;
            }

            if (PlantLeftVaultExplosiveBlip != null && PlantLeftVaultExplosiveBlip.Exists())
            {
                PlantLeftVaultExplosiveBlip.Delete();
                PlantLeftVaultExplosiveBlip = null;
            }

            if (PlantRightVaultExplosiveBlip != null && PlantRightVaultExplosiveBlip.Exists())
            {
                PlantRightVaultExplosiveBlip.Delete();
                PlantRightVaultExplosiveBlip = null;
            }

            if (ExplosiveRadiusBlip != null && ExplosiveRadiusBlip.Exists())
            {
                ExplosiveRadiusBlip.Delete();
                ExplosiveRadiusBlip = null;
            }

            if (LeaveVaultBlip != null && LeaveVaultBlip.Exists())
            {
                LeaveVaultBlip.Delete();
                LeaveVaultBlip = null;
            }

            if (ExitBlip != null && ExitBlip.Exists())
            {
                ExitBlip.Delete();
                ExitBlip = null;
            }

            if (DeliverToBuyerBlip != null && DeliverToBuyerBlip.Exists())
            {
                DeliverToBuyerBlip.Delete();
                DeliverToBuyerBlip = null;
            }

            if (BelleBlip != null && BelleBlip.Exists())
            {
                BelleBlip.Delete();
                BelleBlip = null;
            }

            if (GoToStaffLobbyBlip != null && GoToStaffLobbyBlip.Exists())
            {
                GoToStaffLobbyBlip.Delete();
                GoToStaffLobbyBlip = null;
            }

            #endregion

            // Belle is deleted outright, not released, so the ped does not linger after the run.
            if (Belle != null && Belle.Exists())
            {
                Belle.Delete();
                Belle = null;
            }

            // GroupId is zeroed after Belle is removed, so no stale group handle carries into the
            // next run.
            GroupId = 0;
            
            // Called without a null check, so EnemyHandler must be assigned whenever CleanUp runs.
            EnemyHandler.Dispose();

            if (Bag != null && Bag.Exists())
            {
                Bag.Delete();
                Bag = null;
            }

            if (VaultDoor != null && VaultDoor.Exists())
            {
                VaultDoor.Delete();
                VaultDoor = null;
            }

            if (DesVault != null && DesVault.Exists())
            {
                DesVault.Delete();
                DesVault = null;
            }

            if (DesVault2 != null && DesVault2.Exists())
            {
                DesVault2.Delete();
                DesVault2 = null;
            }

            // With the null-conditional, a null array yields a null Length and the comparison is
            // false, so a missing or empty array skips the block.
            if (FingerprintScanners?.Length > 0)
            {
                foreach (Prop prop in FingerprintScanners)
                {
                    if (prop != null && prop.Exists())
                    {
                        prop.Delete();
                    }
                }

                // The array is dropped rather than cleared, so the next run must build a new one.
                FingerprintScanners = null;
            }

            if (OpenDailyStorageButton != null && OpenDailyStorageButton.Exists())
            {
                OpenDailyStorageButton.Delete();
                OpenDailyStorageButton = null;
            }

            if (ExitDailyStorageButton != null && ExitDailyStorageButton.Exists())
            {
                ExitDailyStorageButton.Delete();
                ExitDailyStorageButton = null;
            }

            if (Cabinets?.Count > 0)
            {
                foreach (Prop prop in Cabinets)
                {
                    if (prop != null && prop.Exists())
                    {
                        prop.Delete();
                    }
                }

                // Unlike the arrays, this list is cleared before it is set to null.
                Cabinets.Clear();
                Cabinets = null;
            }

            if (Explosives?.Length > 0)
            {
                foreach (Prop prop in Explosives)
                {
                    if (prop != null && prop.Exists())
                    {
                        prop.Delete();
                    }
                }

                Explosives = null;
            }

            if (PowerBox != null && PowerBox.Exists())
            {
                PowerBox.Delete();
                PowerBox = null;
            }

            if (PodiumVehicle != null && PodiumVehicle.Exists())
            {
                PodiumVehicle.Delete();
                PodiumVehicle = null;
            }

            if (BuyerVehicle != null && BuyerVehicle.Exists())
            {
                BuyerVehicle.Delete();
                BuyerVehicle = null;
            }

            // The field is only forgotten and the vehicle is not deleted, because it belongs to
            // the player, not to the run.
            PreviousCurrentVehicle = null;
            
            #endregion

            if (Rappels?.Length > 0)
            {
                foreach (Rappelling rappelling in Rappels)
                {
                    // Each entry is disposed through ?. so null slots in the array are skipped.
                    rappelling?.Dispose();
                }

                Rappels = null;
            }

            #region Dispose objects

            // Each scene is disposed and then nulled, so a repeat call reaches ?.Dispose on null
            // and does nothing.
            CashRoomPushButtonScene?.Dispose();
            CashRoomPushButtonScene = null;
            // Trollies, minigames and the fingerprint scanner list are disposed one by one, then
            // cleared and nulled, just like Cabinets.
            if (VaultTrollies?.Count > 0)
            {
                foreach (TrollyGrab trolly in VaultTrollies)
                {
                    trolly?.Dispose();
                }
                VaultTrollies.Clear();
                VaultTrollies = null;
            }
            if (Minigames?.Count > 0)
            {
                foreach (BaseMinigame minigame in Minigames)
                {
                    minigame?.Dispose();
                }
                Minigames.Clear();
                Minigames = null;
            }
            if (lFingerprintScanners?.Count > 0)
            {
                foreach (FingerprintScanner fingerprintScanner in lFingerprintScanners)
                {
                    fingerprintScanner?.Dispose();
                }
                lFingerprintScanners.Clear();
                lFingerprintScanners = null;
            }
            // These two are disposed in place without a null check and are not set to null, unlike
            // the scenes around them.
            PlayerMantrapCardSwipeData.Dispose();
            BelleMantrapCardSwipeData.Dispose();
            PlantExplosiveScene?.Dispose();
            PlantExplosiveScene = null;
            DrillScene?.Dispose();
            DrillScene = null;
            VaultExplosionScene?.Dispose();
            VaultExplosionScene = null;
            HingeScene?.Dispose();
            HingeScene = null;
            UsePowerBoxScene?.Dispose();
            UsePowerBoxScene = null;
            #endregion
            // Animation dictionaries are released only after every scene and minigame that might
            // play them has been disposed.
            RemoveAnimDicts();

            #region Reset Player
            
            // It's possible that the player is killed through the death check
            // while viewing the credits. We need to make sure their player char is visible again.
            if (!Game.Player.Character.IsVisible)
            {
                Game.Player.Character.IsVisible = true;
            }
            // Same goes for collision.
            if (!Game.Player.Character.IsCollisionEnabled)
            {
                Game.Player.Character.IsCollisionEnabled = true;
            }
            // Clears any task still running on the player, such as a scene animation, so they are
            // free to move at once.
            Game.Player.Character.Task.ClearAllImmediately();
            // Control is given back only when the native reports it is off.
            if (!Function.Call<bool>(Hash.IS_PLAYER_CONTROL_ON,
                    Function.Call<int>(Hash.PLAYER_ID)))
            {
                Game.Player.SetControlState(true);
            }

            // Weapon switching is turned back on here.
            Game.Player.CanSwitchWeapons = true;
            // A fake wanted level is cleared only when one is shown.
            if (Function.Call<int>(Hash.GET_FAKE_WANTED_LEVEL) != 0)
            {
                Function.Call(Hash.SET_FAKE_WANTED_LEVEL, 0);
            }

            // A multiplier of 1 restores the normal rate at which wanted levels are gained.
            Function.Call(Hash.SET_WANTED_LEVEL_MULTIPLIER, 1f);

            if (Function.Call<int>(Hash.GET_PLAYER_WANTED_LEVEL,
                    Function.Call<int>(Hash.PLAYER_ID)) != 0)
            {
                // SET_PLAYER_WANTED_LEVEL only sets the pending level; SET_PLAYER_WANTED_LEVEL_NOW
                // is what applies it.
                Function.Call(Hash.SET_PLAYER_WANTED_LEVEL,
                    Function.Call<int>(Hash.PLAYER_ID), 0, false);

                Function.Call(Hash.SET_PLAYER_WANTED_LEVEL_NOW,
                    Function.Call<int>(Hash.PLAYER_ID),
                    false);
            }

            // Zeroing this keeps Respawn from giving back a wanted level after the player
            // respawns.
            Respawn.ReturnWantedLevel = 0;

            if (HasPreviousPlayerPedOutfitSet)
            {
                //We retrieve the other outfit done.
                PlayerManager.GetPreviousPlayerPedOutfit();
                // The flag is cleared after restoring so the outfit is not restored a second time
                // on a later call.
                HasPreviousPlayerPedOutfitSet = false;
            }
            if (HasPreviousPlayerPedWeaponsSet)
            {
                //We retrieve the other weapons done.
                PlayerManager.GetPreviousPlayerPedWeapons();
                // The same one-time restore applies to the saved weapons.
                HasPreviousPlayerPedWeaponsSet = false;
            }
            #endregion

            // A playing cutscene is stopped first, then any loaded cutscene is removed, so the
            // removal does not run against a cutscene still on screen.
            if (Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING))
            {
                Function.Call(Hash.STOP_CUTSCENE_IMMEDIATELY);
            }

            if (Function.Call<bool>(Hash.HAS_CUTSCENE_LOADED))
            {
                Function.Call(Hash.REMOVE_CUTSCENE);
            }

            // Approach was reset above, so each approach's name is asked for in turn. The
            // "INVALID" check skips the native calls for Invalid.
            foreach (Approaches approach in Enum.GetValues(typeof(Approaches)))
            {
                // GetIntroCutsceneString is called with each enum value in turn, not with the
                // Approach field.
                string cutscene = GetIntroCutsceneString(approach);

                if (cutscene != "INVALID")
                {
                    // The first native is passed the cutscene name, and the second runs for that
                    // name only when the first returns true.
                    if (Function.Call<bool>((Hash)0xA1C996C2A744262E, cutscene))
                    {
                        Function.Call((Hash)0xD00D76A7DFC9D852, cutscene);
                    }
                }
            }

            // Gas particle effects are stopped here; the gas flags were already cleared above.
            StopGasPtfxEffects();

            // The banknotes effect is disposed and nulled like the scenes.
            BanknotesEffect?.Dispose();
            BanknotesEffect = null;

            FuckOffFrontend();

            // The loading spinner is hidden only if it is active.
            if (LoadingPrompt.IsActive)
                LoadingPrompt.Hide();

            #region Dispose Scaleforms

            // Both celebration scaleforms are disposed with DisposeAll and then set to null.
            CelebrationScaleform?.DisposeAll();
            CelebrationScaleform = null;
            
            HeistCelebrationScaleform?.DisposeAll();
            HeistCelebrationScaleform = null;

            if (Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, DrillScaleform))
            {
                // The field is copied to a local because the native takes a pointer. Setting the
                // field to 0 afterwards keeps a second call from releasing the same handle again.
                var scaleform = DrillScaleform;
                Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &scaleform);
                DrillScaleform = 0;
            }

            // Each timer bar is taken out of TimerBarPool before its field is nulled, so the pool
            // stops drawing it.
            if (TakeTimerBar != null)
            {
                TimerBarPool.Remove(TakeTimerBar);
                TakeTimerBar = null;
            }

            if (ThermalChargesBar != null)
            {
                TimerBarPool.Remove(ThermalChargesBar);
                ThermalChargesBar = null;
            }

            if (TimeLeftTimerBar != null)
            {
                TimerBarPool.Remove(TimeLeftTimerBar);
                TimeLeftTimerBar = null;
            }

            #endregion

            // Help text, HUD and radar are each restored only when they are actually shown hidden
            // or active.
            if (Screen.IsHelpTextDisplayed)
            {
                Screen.ClearHelpText();
            }

            if (Function.Call<bool>(Hash.IS_HUD_HIDDEN))
            {
                Function.Call(Hash.DISPLAY_HUD, true);
            }

            if (Function.Call<bool>(Hash.IS_RADAR_HIDDEN))
            {
                Function.Call(Hash.DISPLAY_RADAR, true);
            }

            // Timecycle modifiers and screen effects are cleared without checking first.
            Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
            Function.Call(Hash.ANIMPOSTFX_STOP_ALL);
            // Paused render phases are switched back on only when the native check returns false.
            if (!Function.Call<bool>((Hash)0xEB3DAC2C86001E5E))
            {
                Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);
            }

            // Alarms are switched off before the script audio banks are released.
            SetCasinoAlarms(false);
            
            ReleaseScriptAudioBanks();

            // When initializing and have not automatically went to the basement, we must stop the rainy day score.
            Function.Call(Hash.TRIGGER_MUSIC_EVENT, "GTA_ONLINE_STOP_SCORE");
            // The three audio flags go back to false, and the extra native is called with false as
            // well.
            Audio.SetAudioFlag(AudioFlags.LoadMPData, false);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            Function.Call((Hash)0x4055E40BD2DBEC1D, false);
            // Weather moves over time to EXTRASUNNY and persists.
            Function.Call(Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST, "EXTRASUNNY");
        }

        #endregion
    }
}
