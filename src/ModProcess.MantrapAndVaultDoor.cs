/*
 * Drives a multi-stage vault finale through a set of step methods meant to be called repeatedly,
 * where each call checks a condition and, once it holds, cleans up its own blips and increments
 * the shared FinaleIndex to hand over to the next step. Map markers are created lazily when their
 * field is null, then deleted and nulled before advancing, so each step starts with none of the
 * previous step's markers. The mantrap steps share UnlockedMantrap and MantrapSwipeIndex through
 * MantrapSwipeControl, and the cutscene pair must run request-then-monitor. Explosive planting
 * runs its own sub-state machine on PlantLeftVaultExplosiveIndex, chaining synchronized-scene
 * clips and restoring the player's bag and control at the end.
 */
using System.Drawing;

using GTA;
using GTA.Math;
using GTA.Native;
using UI = GTA.UI;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Ped;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        #region Vault Door Control
        
        /// <summary>
        /// Runs the shared swipe handling first, then ensures green keypad blips sit on scanners 0
        /// and 1. It advances once the mantrap is unlocked with the swipe index back at 0. Unlike
        /// the inner mantrap, scanners 0 and 1 are used without an existence check, so both must
        /// exist before this step runs.
        /// </summary>
        public void OuterMantrapControl()
        {
            MantrapSwipeControl();

            if (OuterMantrapLeftKeypadBlip == null)
            {
                OuterMantrapLeftKeypadBlip = FingerprintScanners[0].AddBlip();
                OuterMantrapLeftKeypadBlip.Sprite = BlipSprite.Keypad;
                OuterMantrapLeftKeypadBlip.Color = BlipColor.Green;
            }

            if (OuterMantrapRightKeypadBlip == null)
            {
                OuterMantrapRightKeypadBlip = FingerprintScanners[1].AddBlip();
                OuterMantrapRightKeypadBlip.Sprite = BlipSprite.Keypad;
                OuterMantrapRightKeypadBlip.Color = BlipColor.Green;
            }

            if (UnlockedMantrap && MantrapSwipeIndex == 0)
            {
                // The blips are removed before FinaleIndex moves on so no keypad markers remain
                // for later steps.
                OuterMantrapLeftKeypadBlip?.Delete();
                OuterMantrapLeftKeypadBlip = null;

                OuterMantrapRightKeypadBlip?.Delete();
                OuterMantrapRightKeypadBlip = null;

                FinaleIndex++;
            }
        }

        /// <summary>
        /// The first call only creates the yellow blip, and the distance check sits in the else
        /// branch, so advancing always takes at least two calls. The subtitle is shown on every
        /// call, including the one that advances.
        /// </summary>
        public void EnterMantrapControl()
        {
            if (EnterMantrapBlip == null)
            {
                EnterMantrapBlip = World.CreateBlip(EnterMantrapPosition);
                EnterMantrapBlip.Sprite = BlipSprite.Standard;
                EnterMantrapBlip.Color = BlipColor.Yellow;
            }
            else if (EnterMantrapBlip.Exists())
            {
                // A 40-unit radius completes this step as the player approaches, well before the
                // 5-unit checks used at the same point in the next step.
                if (Game.Player.Character.Position.DistanceTo(EnterMantrapPosition) < 40)
                {
                    EnterMantrapBlip?.Delete();
                    EnterMantrapBlip = null;

                    FinaleIndex++;
                }
            }

            UI.Screen.ShowSubtitle("Enter the ~y~mantrap.", 2500);
        }

        /// <summary>
        /// Completes when the player is within 5 units of the same mantrap point used by
        /// EnterMantrapControl. For every approach except Lucky, the exiting pass spawns guards and
        /// applies the current Alerted value, while the entering pass disposes the enemy handler;
        /// the Lucky approach skips both and only advances.
        /// </summary>
        public void GoThroughMantrapControl(bool isExiting)
        {
            if (Game.Player.Character.Position.DistanceTo(EnterMantrapPosition) < 5)
            {
                if (Approach != Approaches.Lucky)
                {
                    if (isExiting)
                    {
                        InitGuards();
                        // Called after InitGuards, passing the current Alerted value to the enemy
                        // handler.
                        EnemyHandler.SetAlertedFlag(Alerted);
                    }
                    else
                    {
                        EnemyHandler.Dispose();
                    }
                }

                FinaleIndex++;
            }

            UI.Screen.ShowSubtitle("Go through the mantrap.", 2500);
        }

        /// <summary>
        /// The first call only creates the blip. Later calls require both the blip and Belle to
        /// exist; if Belle is null or gone, nothing is checked and the step waits. Completion needs
        /// both the player and Belle within 5 units of the vault point, plus the tunnel doors call
        /// succeeding.
        /// </summary>
        public void GoToVaultControl()
        {
            if (GoToVaultBlip == null)
            {
                GoToVaultBlip = World.CreateBlip(GoToVaultPosition);
                GoToVaultBlip.Sprite = BlipSprite.Standard;
                GoToVaultBlip.Color = BlipColor.Yellow;
            }
            else if (GoToVaultBlip.Exists() && Belle != null && Belle.Exists())
            {
                bool isAtVault = Game.Player.Character.Position.DistanceTo(GoToVaultPosition) < 5;
                bool isBelleAtVault = Belle.Position.DistanceTo(GoToVaultPosition) < 5;

                if (!isAtVault)
                {
                    // The blip is shown while the player is away and hidden while they wait, so
                    // walking off after arriving makes it visible again.
                    if (GoToVaultBlip.Alpha != 255) { GoToVaultBlip.Alpha = 255; }

                    UI.Screen.ShowSubtitle("Go to the ~y~vault door.", 2500);
                }
                else if (!isBelleAtVault)
                {
                    if (GoToVaultBlip.Alpha != 0) { GoToVaultBlip.Alpha = 0; }

                    // Zero marks the wait timer as unset. The call that records the start time
                    // does not reach the teleport check, so the 10-second count begins from the
                    // next call.
                    if (WaitForBelleAtVaultGameTime == 0) { WaitForBelleAtVaultGameTime = Game.GameTime; }

                    // After 10 seconds, teleport Belle to player's location if she doesn't make it.
                    else if (Game.GameTime - WaitForBelleAtVaultGameTime > 10000)
                    {
                        Belle.PositionNoOffset = Game.Player.Character.Position;
                        Belle.Heading = Game.Player.Character.Heading;

                        // Forcing the flag lets the completion check below succeed in this same
                        // call instead of waiting for another distance test.
                        isBelleAtVault = true;
                    }

                    UI.Screen.ShowSubtitle("Wait for ~b~Belle ~w~to reach the ~y~vault.", 2500);
                }

                if (isAtVault && isBelleAtVault)
                {
                    // The step only completes when SetMantrapTunnelDoors returns true; otherwise
                    // nothing is cleared and the whole check repeats on the next call.
                    if (SetMantrapTunnelDoors(1))
                    {
                        // The respawn point becomes the player's current spot at the vault door.
                        Respawn.SetCustomRespawnPoint(Game.Player.Character.Position, true);

                        Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", false);

                        GoToVaultBlip?.Delete();
                        GoToVaultBlip = null;

                        // Clearing the timer back to the unset value lets a later wait start
                        // fresh.
                        WaitForBelleAtVaultGameTime = 0;

                        FinaleIndex++;
                    }
                }
            }
        }

        
        #endregion

        #region Vault Open Cutscene

        /// <summary>
        /// The cutscene is requested on every call until it reports loaded; only then are outfits,
        /// models and entities set up, the cutscene started and FinaleIndex advanced.
        /// </summary>
        public void PlayOpenVaultCutscene()
        {
            // Request Cutscene
            Function.Call(Hash.REQUEST_CUTSCENE, "HS3F_MUL_VLT", 8);

            if (Function.Call<bool>(Hash.HAS_THIS_CUTSCENE_LOADED, "HS3F_MUL_VLT"))
            {
                CutsceneTools.PlayerPedModelSet();
                CutsceneTools.InitCutscenePedCompArrays();
                CutsceneTools.SetPedOutfitCutscene("MP_1", Game.Player.Character);
                CutsceneTools.SetPedOutfitCutscene("MP_2", Belle);

                // The door handle is registered either way; when the door is missing, the third
                // argument switches to 3, the same value used below for the MP_3 and MP_4 slots
                // that pass handle 0.
                if (VaultDoor != null && VaultDoor.Exists())
                {
                    Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, VaultDoor, "vault_door", 0, 0, 64);
                }
                else
                {
                    Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, VaultDoor, "vault_door", 3, 0, 64);
                }

                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Game.Player.Character, "MP_1", 0, 0, 64);
                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Belle, "MP_2", 0, 0, 64);

                // MP_3 and MP_4 get handle 0, so no mod entity fills those slots.
                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_3", 3, 0, 64);
                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_4", 3, 0, 64);

                Function.Call(Hash.START_CUTSCENE, 8);

                FinaleIndex++;
            }
        }

        /// <summary>
        /// While the cutscene is active, skipping is blocked, and the outfit and model restore runs
        /// once, guarded by CutsceneInit. When IS_CUTSCENE_ACTIVE is false, the else branch tears
        /// down and advances, so this step relies on the cutscene already reporting active on its
        /// first call.
        /// </summary>
        public void OpenVaultCutsceneControl()
        {
            // While playing...
            if (Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE))
            {
                // Disabling a control lasts one frame only, so it is repeated on every call while
                // the cutscene runs.
                Game.DisableControlThisFrame(Control.SkipCutscene);

                if (!CutsceneInit)
                {
                    // Get MP_1 and MP_2 outfits and set them back (keeping them persistent)
                    CutsceneTools.PlayerPedModelSetBack();
                    CutsceneTools.GetPedOutfitCutscene("MP_1", Game.Player.Character);
                    CutsceneTools.GetPedOutfitCutscene("MP_2", Belle);
                    CutsceneTools.ResetCutscenePedCompArrays();
                    Function.Call(Hash.TRIGGER_MUSIC_EVENT, "MP_CHF_SUSPENSE_HIGH");

                    // Setting the flag keeps the outfit read-back and music trigger to a single
                    // run per cutscene.
                    CutsceneInit = true;
                }
            }

            // Once finished...
            else
            {
                Function.Call(Hash.REMOVE_CUTSCENE);

                // Resetting the flag means the one-time block above runs again if this method
                // later sees another active cutscene.
                CutsceneInit = false;

                if (VaultDoor != null && VaultDoor.Exists())
                {
                    // A frozen position stops physics from moving the door entity once the
                    // cutscene has released it.
                    VaultDoor.IsPositionFrozen = true;
                }

                FinaleIndex++;
            }
        }

        #endregion

        #region Inner Mantrap Control

        /// <summary>
        /// Mirrors OuterMantrapControl for scanners 2 and 3, but creates each blip only once its
        /// scanner exists, so blips can appear on a later call. On unlock, it also ends the gas
        /// effects before clearing its blips and advancing.
        /// </summary>
        public void InnerMantrapControl()
        {
            MantrapSwipeControl();

            if (InnerMantrapLeftKeypadBlip == null && FingerprintScanners[2] != null && FingerprintScanners[2].Exists())
            {
                InnerMantrapLeftKeypadBlip = FingerprintScanners[2].AddBlip();
                InnerMantrapLeftKeypadBlip.Sprite = BlipSprite.Keypad;
                InnerMantrapLeftKeypadBlip.Color = BlipColor.Green;
            }

            if (InnerMantrapRightKeypadBlip == null && FingerprintScanners[3] != null && FingerprintScanners[3].Exists())
            {
                InnerMantrapRightKeypadBlip = FingerprintScanners[3].AddBlip();
                InnerMantrapRightKeypadBlip.Sprite = BlipSprite.Keypad;
                InnerMantrapRightKeypadBlip.Color = BlipColor.Green;
            }

            if (UnlockedMantrap && MantrapSwipeIndex == 0)
            {
                // The flag makes the timecycle fade-out and camera shake stop run once; it is
                // cleared right after.
                if (GasEffectsTriggered)
                {
                    Function.Call(Hash.SET_TRANSITION_OUT_OF_TIMECYCLE_MODIFIER, 10.0f);
                    if (GameplayCamera.IsShaking) { GameplayCamera.StopShaking(false); }

                    GasEffectsTriggered = false;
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

                FinaleIndex++;
            }
        }

        #endregion

        /// <summary>
        /// Runs its own steps 0 to 6 on PlantLeftVaultExplosiveIndex: walk to the spot, enter clip,
        /// looped idle, plant A, idle, plant B, cleanup. It ends at -1, which matches no case, so
        /// later calls do nothing until the index is reset elsewhere. It never changes FinaleIndex,
        /// and cases 0 and 1 use VaultDoor.Position without a null check, so the door must exist.
        /// </summary>
        public void PlantLeftVaultExplosiveControl()
        {
            switch (PlantLeftVaultExplosiveIndex)
            {
                case 0:

                    // Both values are where the enter clip starts, relative to the vault door with
                    // zero rotation, matching the scene origin created in case 1. The blip and the
                    // walk target therefore line up with the clip's first frame. They are
                    // recomputed on every case 0 call.
                    Vector3 thisPos = Extensions.GetAnimInitialOffsetPosition(AnimDicts[4], "player_ig8_vault_explosive_enter", VaultDoor.Position, Vector3.Zero, 0f);
                    Vector3 thisRot = Extensions.GetAnimInitialOffsetRotation(AnimDicts[4], "player_ig8_vault_explosive_enter", VaultDoor.Position, Vector3.Zero, 0f);

                    if (PlantLeftVaultExplosiveBlip == null)
                    {
                        PlantLeftVaultExplosiveBlip = World.CreateBlip(thisPos);
                        PlantLeftVaultExplosiveBlip.Sprite = BlipSprite.Standard;
                        PlantLeftVaultExplosiveBlip.Color = BlipColor.Green;
                    }
                    else if (PlantLeftVaultExplosiveBlip.Exists())
                    {
                        // The prompt only appears within 1 unit of the clip start, so the player
                        // must stand almost exactly on the marker.
                        if (Game.Player.Character.Position.DistanceTo(thisPos) < 1)
                        {
                            UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to plant explosives on the left side.");

                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                UI.Screen.ClearHelpText();
                                // Control is taken away, with the camera left free, before the
                                // scripted walk, so player input cannot fight the go-to task.
                                Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
                                Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE, Function.Call<int>(Hash.PLAYER_ID), "DEFAULT_ACTION");

                                // Walks the player to the clip start with speed 1.0, a 20000 ms
                                // timeout and a final heading from the clip's Z rotation.
                                Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, Game.Player.Character, thisPos.X, thisPos.Y, thisPos.Z, 1.0f, 20000, thisRot.Z, 0.75f);

                                PlantLeftVaultExplosiveIndex++;
                            }
                        }
                    }

                    break;

                // Wait for player to reach leftmost location
                case 1:

                    // Finished means the go-to task is no longer running, so the player has either
                    // arrived or the 20000 ms timeout has run out. The scene starts either way.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Game.Player.Character, "SCRIPT_TASK_GO_STRAIGHT_TO_COORD".GetHashKey()) == (int)ScriptTaskStatus.Finished)
                    {
                        // Create bag, plant and semtex objects
                        PreviousBagType = BagManager.GetBagVariantTypeFromPed(Game.Player.Character);
                        // The worn bag variant is saved first so case 6 can put the same bag back.
                        // The prop copy starts hidden so the ped never shows two bags at once.
                        Bag = BagManager.CreateBagPropFromPed(Game.Player.Character);
                        if (Bag != null && Bag.Exists()) { Bag.IsVisible = false; Bag.IsCollisionEnabled = false; Bag.IsInvincible = true; }

                        // Both charges spawn at the player with collision off; the scene clips
                        // then place them.
                        Explosives[0] = World.CreateProp("ch_prop_ch_explosive_01a", Game.Player.Character.Position, false, false);
                        if (Explosives[0] != null && Explosives[0].Exists()) { Explosives[0].IsCollisionEnabled = false; Explosives[0].IsInvincible = true; }

                        Explosives[1] = World.CreateProp("ch_prop_ch_explosive_01a", Game.Player.Character.Position, false, false);
                        if (Explosives[1] != null && Explosives[1].Exists()) { Explosives[1].IsCollisionEnabled = false; Explosives[1].IsInvincible = true; }

                        // Create synchronized scene
                        PlantExplosiveScene = new SynchronizedScene(VaultDoor.Position, Vector3.Zero);
                        // A new scene is generated for every clip change in the cases below, and
                        // each regeneration has to re-add the player, bag and charge entities.
                        PlantExplosiveScene.Generate(2000);

                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[4], "player_ig8_vault_explosive_enter", playbackFlags: SynchronizedScene.PlaybackFlags.ExitTaskOnFinish);
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[4], "bag_ig8_vault_explosive_enter");
                        PlantExplosiveScene.PlayEntity(Explosives[0], AnimDicts[4], "semtex_a_ig8_vault_explosive_enter");
                        PlantExplosiveScene.PlayEntity(Explosives[1], AnimDicts[4], "semtex_b_ig8_vault_explosive_enter");

                        PlantLeftVaultExplosiveIndex++;
                    }

                    break;

                // Wait for bag to be visible and play the idle animation after enter animation finishes
                case 2:

                    // Once the scene has started (Phase > 0), the worn bag is removed and the prop
                    // is revealed. The !Bag.IsVisible test keeps this swap to a single run.
                    if (PlantExplosiveScene != null && PlantExplosiveScene.Phase > 0 && Bag != null && Bag.Exists() && !Bag.IsVisible)
                    {
                        BagManager.RemoveBag(Game.Player.Character);

                        // Forcing an update makes the newly shown prop take its animated pose
                        // straight away.
                        if (Bag != null && Bag.Exists()) { Bag.IsVisible = true; Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, Bag); }
                    }

                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        PlantExplosiveScene.Generate(2000);

                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[4], "player_ig8_vault_explosive_idle", playbackFlags: SynchronizedScene.PlaybackFlags.ExitTaskOnFinish);
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[4], "bag_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[0], AnimDicts[4], "semtex_a_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[1], AnimDicts[4], "semtex_b_ig8_vault_explosive_idle");

                        // The idle loops, so it does not finish; case 3 leaves it through player
                        // input instead of waiting for IsFinished.
                        PlantExplosiveScene.IsLooped = true;

                        PlantLeftVaultExplosiveIndex++;
                    }

                    break;

                // Plant first explosive
                case 3:

                    UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to plant the first explosive.");

                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        UI.Screen.ClearHelpText();

                        // PlantExplosiveScene is used without a null check here, relying on case 2
                        // having left a live scene.
                        PlantExplosiveScene.Generate(2000);

                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[4], "player_ig8_vault_explosive_plant_a", playbackFlags: SynchronizedScene.PlaybackFlags.ExitTaskOnFinish);
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[4], "bag_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Explosives[0], AnimDicts[4], "semtex_a_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Explosives[1], AnimDicts[4], "semtex_b_ig8_vault_explosive_plant_a");

                        PlantLeftVaultExplosiveIndex++;
                    }

                    break;

                // Return to idle animation after plant animation finished
                case 4:

                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        PlantExplosiveScene.Generate(2000);

                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[4], "player_ig8_vault_explosive_idle", playbackFlags: SynchronizedScene.PlaybackFlags.ExitTaskOnFinish);
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[4], "bag_ig8_vault_explosive_idle");
                        // Only the second charge (Explosives[1]) gets an idle clip. Explosives[0]
                        // is not added to this scene, so it holds wherever the plant_a clip left it.
                        PlantExplosiveScene.PlayEntity(Explosives[1], AnimDicts[4], "semtex_b_ig8_vault_explosive_idle");

                        PlantExplosiveScene.IsLooped = true;

                        PlantLeftVaultExplosiveIndex++;
                    }

                    break;

                // Plant second explosive
                case 5:

                    // Same input-driven pattern as case 3, now running the plant_b clips for both
                    // charges.
                    UI.Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to plant the final explosive.");

                    if (Game.IsControlJustPressed(Control.Attack))
                    {
                        UI.Screen.ClearHelpText();

                        PlantExplosiveScene.Generate(2000);

                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[4], "player_ig8_vault_explosive_plant_b", playbackFlags: SynchronizedScene.PlaybackFlags.ExitTaskOnFinish);
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[4], "bag_ig8_vault_explosive_plant_b");
                        PlantExplosiveScene.PlayEntity(Explosives[0], AnimDicts[4], "semtex_a_ig8_vault_explosive_plant_b");
                        PlantExplosiveScene.PlayEntity(Explosives[1], AnimDicts[4], "semtex_b_ig8_vault_explosive_plant_b");

                        PlantLeftVaultExplosiveIndex++;
                    }

                    break;

                // Wait for plant animation to finish and re-enable control to player
                case 6:

                    // Cleanup runs only after plant_b finishes: remove the blip, dispose the
                    // scene, delete the bag prop, then restore the saved bag to the ped. This
                    // order keeps a single bag in the world.
                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        if (PlantLeftVaultExplosiveBlip != null && PlantLeftVaultExplosiveBlip.Exists())
                        {
                            PlantLeftVaultExplosiveBlip.Delete();
                            PlantLeftVaultExplosiveBlip = null;
                        }

                        PlantExplosiveScene.Dispose();
                        PlantExplosiveScene = null;

                        if (Bag != null && Bag.Exists()) { Bag.Delete(); Bag = null; }

                        BagManager.SetBagFromVariantType(Game.Player.Character, PreviousBagType);

                        // Control returns only after the bag is restored, and ClearAll drops any
                        // task left over from the scene.
                        Game.Player.SetControlState(true);
                        Game.Player.Character.Task.ClearAll();

                        // -1 falls outside every case, so further calls leave the finished
                        // sequence untouched.
                        PlantLeftVaultExplosiveIndex = -1;
                    }

                    break;
            }
        }
    }
}
