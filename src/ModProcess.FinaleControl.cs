/*
 * Runs the casino heist finale as a state machine that polls the game on each call and moves
 * through objectives by raising FinaleIndex. While the player is in any interior, each call first
 * runs the shared upkeep (storage, guards, minigames, scanners, fuse box, gas and alarms), then
 * dispatches on Approach and FinaleIndex to the handler for the current objective. The same
 * handlers for mantrap, vault, exit, truck and delivery are reused at different index values
 * depending on the approach, so one objective can have a different index on each route. Some steps
 * block the script with Wait or Yield loops during fades and teleports, and nothing else in this
 * script runs until they finish. ChangeLevelObjective shows elevator and stairs blips until the
 * player's interior matches a target id, then removes them and reports success.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Drawing;
using SHVDN = GTA;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Ped;
using GTA.UI;
using System.Timers;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {

        #region [ FUNCTIONS ]

        /// <summary>
        /// Advances the finale by at most one step per call. Most handlers are called without an
        /// increment here, so their progress happens inside them; ExitCasinoHinge only reports
        /// completion, and the caller raises FinaleIndex.
        /// </summary>
        public void HeistFinaleControl()
        {

            // GET_INTERIOR_FROM_ENTITY gives 0 outside any interior, so this branch runs in any
            // interior at all, not only the casino. Outside an interior the else branch puts the
            // wanted level cap back to 5.
            if (Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) != 0)
            {

                // These upkeep steps run on every call while the player is inside, whatever the
                // approach or index is.
                ProcessDailyStorage();
                ProcessGuards();
                ProcessMinigames();
                ProcessFingerprintScanners();
                ProcessFuseBox();

                // The gas condition is worked out again on each call: it is true once poison gas
                // has been set off, or when the player has left the vault once and is standing
                // inside it again.
                GasControl(SetOffPoisonGas || (AlreadyLeftVaultOnce && EstIsPlayerPedInsideVault()));

                // Alerted is only ever set to true here and this method never clears it, so once
                // it trips, the alarms stay on for every later call.
                if (EnemyHandler.IsAlerted || SetOffPoisonGas || (AlreadyLeftVaultOnce && EstIsPlayerPedInsideVault()))
                    Alerted = true;

                // The alarm state is passed in on every call, including calls where Alerted did
                // not change.
                SetCasinoAlarms(Alerted);

                // The cap is read first so that SET_MAX_WANTED_LEVEL is not called every frame
                // once it is already 0. A cap of 0 inside means no wanted level can be gained in
                // the casino.
                if (Function.Call<int>(Hash.GET_MAX_WANTED_LEVEL) != 0)
                    Function.Call(Hash.SET_MAX_WANTED_LEVEL, 0);

                // Called every frame while inside, because the native only lasts for the frame in
                // which it is called.
                Function.Call((Hash)0x5FBAE526203990C9); // HIDE_MINIMAP_EXTERIOR_MAP_THIS_FRAME

            }
            else if (Function.Call<int>(Hash.GET_MAX_WANTED_LEVEL) != 5)
                Function.Call(Hash.SET_MAX_WANTED_LEVEL, 5);

            // Each approach has its own index table. An index with no matching case does nothing,
            // so a FinaleIndex past the last case leaves the finale idle.
            switch (Approach)
            {

                #region [ APPROACH - INVALID ]

                default:

                    // Approach has not been determined yet.

                    break;

                #endregion

                #region [ APPROACH - Rappel ]

                // Rappel has its own indices 0 to 2 (rappel, cutscene, reach the basement). From
                // index 3 onward, its index equals the objective number given in the region
                // labels.
                case Approaches.Rappel:

                    switch (FinaleIndex)
                    {

                        #region [ Index: 0 -> Objective 1 - Rappel down the elevator shaft ]

                        case 0:

                            // The flags are new on each call and filled by Control through ref.
                            // Only the player's flag, leadDone[0], starts the cutscene; Belle's
                            // result is not read.
                            bool[] leadDone = new bool[2];

                            // Each rappel helper is given a slot number (0 or 1) next to the ped
                            // that it drives.
                            Rappels[0].Control(Game.Player.Character, 0, ref leadDone[0]);
                            Rappels[1].Control(Belle, 1, ref leadDone[1]);

                            if (leadDone[0])
                            {

                                // The request is repeated on every call until the cutscene reports
                                // loaded, so the player may finish rappelling a few frames before
                                // the cutscene starts.
                                Function.Call(Hash.REQUEST_CUTSCENE, "HS3F_MUL_RP2", 8);

                                if (Function.Call<bool>(Hash.HAS_THIS_CUTSCENE_LOADED, "HS3F_MUL_RP2"))
                                {

                                    // Both rappel helpers are disposed and set to null before the
                                    // cutscene. Case 0 must therefore never run again afterwards,
                                    // and the FinaleIndex increment in this same block makes sure
                                    // of that.
                                    Rappels[0].Dispose();
                                    Rappels[0] = null;

                                    Rappels[1].Dispose();
                                    Rappels[1] = null;

                                    // The model and outfit setup here pairs with
                                    // PlayerPedModelSetBack, GetPedOutfitCutscene and
                                    // ResetCutscenePedCompArrays in case 1. That second half runs
                                    // once the cutscene is active.
                                    CutsceneTools.PlayerPedModelSet();
                                    CutsceneTools.InitCutscenePedCompArrays();
                                    CutsceneTools.SetPedOutfitCutscene("MP_1", Game.Player.Character);
                                    CutsceneTools.SetPedOutfitCutscene("MP_2", Belle);

                                    // The player is bound to the MP_1 slot. The two calls with
                                    // entity handle 0 register MP_3 and MP_4 without giving them a
                                    // ped from the world.
                                    Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Game.Player.Character, "MP_1", 0, 0, 64);

                                    // Belle is bound to MP_2 only if she still exists. Her outfit
                                    // call above runs either way.
                                    if (Belle != null && Belle.Exists())
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Belle, "MP_2", 0, 0, 64);

                                    Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_3", 3, 0, 64);
                                    Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_4", 3, 0, 64);

                                    // The cutscene starts and the index moves to 1 in the same
                                    // call, so the next call begins by checking
                                    // IS_CUTSCENE_ACTIVE.
                                    Function.Call(Hash.START_CUTSCENE, 8);

                                    FinaleIndex++;

                                }

                            }

                            // The subtitle is shown on every call of this case, including the call
                            // that starts the cutscene.
                            Screen.ShowSubtitle("Rappel down the ~y~elevator shaft.");

                            break;

                        #endregion

                        #region [ Index: 1 -> Objective Ext 1 ]

                        // Two phases share one case. While the cutscene is active, the ped state
                        // is restored once; after it ends, the peds are moved and the index
                        // advances.
                        case 1:

                            if (Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE))
                            {

                                // Skipping is blocked again on every frame, because a disabled
                                // control only stays disabled for the current frame.
                                Game.DisableControlThisFrame(GTA.Control.SkipCutscene);

                                // CutsceneInit makes the restore run only once, on the first call
                                // where the cutscene is active. It then works as the sign that the
                                // cutscene really played.
                                if (!CutsceneInit)
                                {

                                    CutsceneTools.PlayerPedModelSetBack();
                                    CutsceneTools.GetPedOutfitCutscene("MP_1", Game.Player.Character);
                                    CutsceneTools.GetPedOutfitCutscene("MP_2", Belle);

                                    CutsceneTools.ResetCutscenePedCompArrays();

                                    CutsceneInit = true;

                                }

                            }
                            else
                            {

                                // This branch fires only after the active phase has set
                                // CutsceneInit. If IS_CUTSCENE_ACTIVE never reports true, the
                                // index stays at 1.
                                if (CutsceneInit)
                                {

                                    Function.Call(Hash.REMOVE_CUTSCENE);

                                    CutsceneInit = false;

                                    // The player is put at the bottom of the shaft.
                                    // FORCE_ROOM_FOR_ENTITY uses the interior and room read from
                                    // that new position, so it has to come after the move.
                                    Game.Player.Character.PositionNoOffset = new Vector3(2516.9f, -267.0f, -58.723f);
                                    Game.Player.Character.Heading = -120.0f;
                                    Function.Call(Hash.FORCE_ROOM_FOR_ENTITY, Game.Player.Character, Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character), Function.Call<int>(Hash.GET_ROOM_KEY_FROM_ENTITY, Game.Player.Character));
                                    // The respawn point is one unit along X from the player, at
                                    // the spot where Belle is placed below.
                                    Respawn.SetCustomRespawnPoint(new Vector3(2515.9f, -267.0f, -58.723f), true);
                                    // A relative heading of 0 points the camera along the new -120
                                    // degree heading set above.
                                    GameplayCamera.RelativeHeading = 0.0f;
                                    GameplayCamera.RelativePitch = 1.0f;

                                    Belle.PositionNoOffset = new Vector3(2515.9f, -267.0f, -58.723f);
                                    Belle.Heading = -120.0f;

                                    FinaleIndex++;

                                }

                            }

                            break;

                        #endregion

                        #region [ Index: 2 -> Objective 2 ]

                        // ChangeLevelObjective returns true once the player is in Interiors[4].
                        // The subtitle is still drawn on the call where that happens.
                        case 2:

                            // The player has reached the destination.

                            if (ChangeLevelObjective(Interiors[4]))
                                FinaleIndex++;

                            Screen.ShowSubtitle("Go to the ~y~basement.");

                            break;

                        #endregion

                        #region [ Alternative: Objective 3 ]

                        // From here on the Rappel route reuses the shared handlers, one per index.
                        case 3:

                            OuterMantrapControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 4 ]

                        case 4:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 5 ]

                        case 5:

                            // The same handler is called with false on the way in (index 5) and
                            // with true on the way back out (index 12).
                            GoThroughMantrapControl(false);

                            break;

                        #endregion

                        #region [ Alternative: Objective 6 ]

                        case 6:

                            GoToVaultControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 7 ]

                        case 7:

                            PlayOpenVaultCutscene();

                            break;

                        #endregion

                        #region [ Alternative: Objective 8 ]

                        case 8:

                            OpenVaultCutsceneControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 9 ]

                        case 9:

                            VaultControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 10 ]

                        case 10:

                            InnerMantrapControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 11 ]

                        case 11:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 12 ]

                        case 12:

                            GoThroughMantrapControl(true);

                            break;

                        #endregion

                        #region [ Alternative: Objective 13 ]

                        case 13:

                            ExitCasinoObjective();

                            break;

                        #endregion

                        #region [ Alternative: Objective 14 ]

                        case 14:

                            // ExitCasinoHinge returns true when its step is done, and this case
                            // advances the index itself.
                            if (ExitCasinoHinge())
                                FinaleIndex++;

                            break;

                        #endregion

                        #region [ Alternative: Objective 15 ]

                        case 15:

                            WaitExitCasinoHinge();

                            break;

                        #endregion

                        #region [ Alternative: Objective 16 ]

                        case 16:

                            NooseCutsceneControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 17 ]

                        case 17:

                            DeliverToBuyerControl();

                            break;

                        #endregion

                        #region [ Alternative: Objective 18 ]

                        case 18:

                            BuyerCutsceneControl();

                            break;

                            #endregion

                    }

                    break;

                #endregion

                #region [ APPROACH - Lucky ]

                // Lucky starts straight at the vault, so here the index is the objective number
                // minus 9. For example, index 4 runs objective 13, ExitCasinoObjective.
                case Approaches.Lucky:

                    switch (FinaleIndex)
                    {

                        #region [ Index: 0 -> Objective 9 - Vault ]

                        case 0:

                            VaultControl();

                            break;

                        #endregion

                        #region [ Index: 1 -> Objective 10 - Exit Vault ]

                        case 1:

                            InnerMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 2 -> Objective 11 - Go back through order checkpoint ]

                        case 2:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 3 -> Objective 12 - Go through vault checkpoint ]

                        case 3:

                            GoThroughMantrapControl(true);

                            break;

                        #endregion

                        #region [ Index: 4 -> Objective 13 - Go back up ]

                        case 4:

                            ExitCasinoObjective();

                            break;

                        #endregion

                        #region [ Index: 5 -> Objective 14 - Leave ]

                        case 5:

                            if (ExitCasinoHinge())
                                FinaleIndex++;

                            break;

                        #endregion

                        #region [ Index: 6 -> Objective 15 - Wait for truck ]

                        case 6:

                            WaitExitCasinoHinge();

                            break;

                        #endregion

                        #region [ Index: 7 -> Objective 16 - Go to truck ]

                        case 7:

                            NooseCutsceneControl();

                            break;

                        #endregion

                        #region [ Index: 8 -> Objective 17 - Deliver ]

                        case 8:

                            DeliverToBuyerControl();

                            break;

                        #endregion

                        #region [ Index: 9 -> Objective 18 - Watch Cutscene ]

                        case 9:

                            BuyerCutsceneControl();

                            break;

                            #endregion

                    }

                    break;

                #endregion

                #region [ APPROACH - MainEntrance / Sewer ]

                // MainEntrance and Sewer share one index table and differ only in case 0.
                case Approaches.MainEntrance:
                case Approaches.Sewer:

                    switch (FinaleIndex)
                    {

                        #region [ Index: 0 -> Extra Objective 1 - Go to main entrance and wait for the transition ]

                        // For MainEntrance this case has three sub-stages: the staff lobby
                        // transition, reaching the basement, and the outer mantrap.
                        // HasTransToStaffLobby and ToBasementObjective track the first two instead
                        // of FinaleIndex. Sewer goes straight to the outer mantrap.
                        case 0:

                            if (Approach == Approaches.MainEntrance)
                            {

                                if (HasTransToStaffLobby == false)
                                {
                                    // The blip is created on the first call. Proximity is checked
                                    // only on later calls, while the blip still exists.
                                    if (GoToStaffLobbyBlip == null)
                                    {

                                        GoToStaffLobbyBlip = World.CreateBlip(TransToStaffLobbyMarkerPosition);
                                        GoToStaffLobbyBlip.Sprite = BlipSprite.Standard;
                                        GoToStaffLobbyBlip.Color = (BlipColor)66;

                                    }
                                    else
                                    {

                                        if (GoToStaffLobbyBlip.Exists())
                                        {

                                            // Coming within 2 units of the marker starts the
                                            // blocking transition to the staff lobby.
                                            if (Game.Player.Character.Position.DistanceTo(TransToStaffLobbyMarkerPosition) < 2.0f)
                                            {

                                                // NPCs ignore the player and player control, HUD and
                                                // radar are turned off, and all of them are turned
                                                // back on after the teleport.
                                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Function.Call<int>(Hash.PLAYER_ID), true);

                                                Game.Player.SetControlState(false);
                                                Function.Call(Hash.DISPLAY_HUD, false);
                                                Function.Call(Hash.DISPLAY_RADAR, false);

                                                // The blip is deleted and set to null here. With
                                                // HasTransToStaffLobby set at the end, the blip
                                                // branch is never entered again.
                                                GoToStaffLobbyBlip.Delete();
                                                GoToStaffLobbyBlip = null;

                                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", false);

                                                // The marker fades out by 4 alpha per frame: 255,
                                                // 251, ..., 3 are drawn, so 64 frames pass before
                                                // alpha reaches -1 and the loop ends.
                                                int ALPHA = 255;

                                                while (ALPHA > 0)
                                                {

                                                    World.DrawMarker(MarkerType.VerticalCylinder, TransToStaffLobbyMarkerPosition, Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(ALPHA, 240, 200, 80));

                                                    ALPHA -= 4;

                                                    // Yield hands the frame back so that the marker
                                                    // drawn this pass appears. The rest of this method
                                                    // waits until the loop ends.
                                                    GTA.Script.Yield();

                                                }

                                                // A one-second pause follows, and no marker is drawn
                                                // during it.
                                                Script.Wait(1000);

                                                // The fade starts only if one is not already in
                                                // progress or done, so an ongoing fade is not
                                                // restarted.
                                                if (!Screen.IsFadedOut && !Screen.IsFadingOut)
                                                    Screen.FadeOut(500);

                                                // Blocks frame by frame until the screen is fully
                                                // black, so the teleport below is hidden.
                                                while (!Screen.IsFadedOut)
                                                    Script.Yield();

                                                // The player and Belle are moved one unit apart on
                                                // X, both facing -180 degrees.
                                                Game.Player.Character.PositionNoOffset = new Vector3(2525.7925f, -255.5725f, -60.3341f);
                                                Game.Player.Character.Heading = -180.0f;
                                                Belle.PositionNoOffset = new Vector3(2524.7925f, -255.5725f, -60.3341f);
                                                Belle.Heading = -180.0f;

                                                // The random wait of about 2 to 3 seconds happens
                                                // while the screen stays black.
                                                Script.Wait(Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 2000, 3000));

                                                Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Function.Call<int>(Hash.PLAYER_ID), false);

                                                Game.Player.SetControlState(true);
                                                Function.Call(Hash.DISPLAY_HUD, true);
                                                Function.Call(Hash.DISPLAY_RADAR, true);

                                                // The fade-in starts only if the screen is not
                                                // already fading in or faded in. The method does not
                                                // wait for it to finish.
                                                if (!Screen.IsFadedIn && !Screen.IsFadingIn)
                                                    Screen.FadeIn(500);

                                                // From the next call on, case 0 takes the basement
                                                // branch.
                                                HasTransToStaffLobby = true;

                                            }
                                            else
                                            {

                                                // The marker is drawn again on every call, because
                                                // DrawMarker only draws for the current frame.
                                                Screen.ShowSubtitle("Go to the ~y~staff lobby.");

                                                World.DrawMarker(MarkerType.VerticalCylinder, TransToStaffLobbyMarkerPosition, Vector3.Zero, Vector3.Zero, new Vector3(2f, 2f, 1f), Color.FromArgb(255, 240, 200, 80));

                                            }

                                        }

                                    }
                                }
                                else
                                {

                                    // ToBasementObjective is used in place of a FinaleIndex
                                    // increment, so the outer mantrap handler is reached within
                                    // case 0, and it is that handler that moves the index on.
                                    if (!ToBasementObjective)
                                    {

                                        if (ChangeLevelObjective(Interiors[4]))
                                            ToBasementObjective = true;

                                        Screen.ShowSubtitle("Go to the ~y~basement.");

                                    }
                                    else
                                        OuterMantrapControl();

                                }

                            }
                            else
                                OuterMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 1 -> Objective 4 - Go to inner mantrap ]

                        case 1:

                            EnterMantrapControl();

                            break;

                        #endregion 

                        #region [ Index: 2 -> Objective 5 - Go back through order checkpoint ]

                        case 2:

                            GoThroughMantrapControl(false);

                            break;

                        #endregion

                        #region [ Index: 3 -> Objective 6 - Go to vault ]

                        case 3:

                            GoToVaultControl();

                            break;

                        #endregion

                        #region [ Index: 4 -> Objective 7 - Plant explosives ]

                        case 4:

                            // On the first call the five-slot array is created with every slot
                            // null, and planting starts on the next call.
                            if (Explosives == null)
                            {
                                Explosives = new Prop[5];
                            }
                            else
                            {

                                // The dictionaries are requested on every call until both report
                                // loaded. Until then no planting runs, but the subtitle is still
                                // shown.
                                Extensions.RequestAnimDict(AnimDicts[4]);
                                Extensions.RequestAnimDict(AnimDicts[5]);

                                if (Extensions.HasAnimDictLoaded(AnimDicts[4]) && Extensions.HasAnimDictLoaded(AnimDicts[5]))
                                {

                                    // Both sides are driven on the same call, so the left and
                                    // right charges progress side by side.
                                    PlantLeftVaultExplosiveControl();
                                    PlantRightVaultExplosiveControl();

                                    // An index of -1 on both sides is taken to mean both plantings
                                    // are finished. The dictionaries are then released and the
                                    // route moves on to detonation.
                                    if (PlantLeftVaultExplosiveIndex == -1 && PlantRightVaultExplosiveIndex == -1)
                                    {

                                        Extensions.RemoveAnimDict(AnimDicts[4]);
                                        Extensions.RemoveAnimDict(AnimDicts[5]);

                                        FinaleIndex++;

                                    }

                                }

                            }

                            Screen.ShowSubtitle("Plant the ~g~explosives.");

                            break;

                        #endregion

                        #region [ Index: 5 -> Objective 8 - Detonate the explosives ]

                        case 5:

                            // The three animation dictionaries, the particle asset and the script
                            // audio bank are requested on every call. The vault-end model is only
                            // checked here, not requested. REQUEST_SCRIPT_AUDIO_BANK returns true
                            // once the bank is loaded, which is why it also serves as a condition.
                            // Until every asset is ready, nothing is drawn and no subtitle is
                            // shown.
                            Extensions.RequestAnimDict(AnimDicts[6]);
                            Extensions.RequestAnimDict(AnimDicts[7]);
                            Extensions.RequestAnimDict(AnimDicts[8]);
                            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, PtfxAssets[1]);

                            if (Extensions.HasAnimDictLoaded(AnimDicts[6]) && Extensions.HasAnimDictLoaded(AnimDicts[7]) && Extensions.HasAnimDictLoaded(AnimDicts[8]) && (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, PtfxAssets[1]) && Function.Call<bool>(Hash.HAS_MODEL_LOADED, Function.Call<int>(Hash.GET_HASH_KEY, "ch_des_heist3_vault_end"))) && Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK, ScriptAudioBanks[0], false, -1))
                            {

                                // The red radius blip is created on the first call once assets are
                                // ready. It covers 8 units around GoToVaultPosition, the same
                                // distance used for the blast check below.
                                if (ExplosiveRadiusBlip == null)
                                {

                                    ExplosiveRadiusBlip = Function.Call<Blip>(Hash.ADD_BLIP_FOR_RADIUS, GoToVaultPosition.X, GoToVaultPosition.Y, GoToVaultPosition.Z, 8.0f);
                                    ExplosiveRadiusBlip.Color = BlipColor.Red;
                                    ExplosiveRadiusBlip.Alpha = 90;

                                }
                                else
                                {

                                    if (ExplosiveRadiusBlip.Exists())
                                    {

                                        // Detonation is offered only when the player is more than
                                        // 8 units away. For example, at 7.5 units only the warning
                                        // is shown.
                                        if (Game.Player.Character.Position.DistanceTo(GoToVaultPosition) <= 8f)
                                        {

                                            Screen.ShowSubtitle("Leave the ~r~blast radius.");

                                        }
                                        else
                                        {

                                            Screen.ShowSubtitle("Detonate the explosives.");

                                            Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to detonate the explosives.");

                                            // Everything below runs in the single frame in which
                                            // Context is pressed.
                                            if (Game.IsControlJustPressed(GTA.Control.Context))
                                            {

                                                Screen.ClearHelpText();
                                                
                                                ExplosiveRadiusBlip.Delete();
                                                ExplosiveRadiusBlip = null;

                                                // The intact vault door is hidden and made
                                                // non-colliding so that the destroyed-vault props
                                                // can take its place.
                                                if (VaultDoor != null && VaultDoor.Exists())
                                                {

                                                    VaultDoor.IsVisible = false;
                                                    VaultDoor.IsCollisionEnabled = false;

                                                }

                                                // The destruction scene plays only if both destroyed
                                                // props exist. The rest of the explosion effects run
                                                // either way.
                                                if (DesVault != null && DesVault.Exists() && DesVault2 != null && DesVault2.Exists())
                                                {

                                                    DesVault.IsVisible = true;
                                                    Function.Call((Hash)0x9EBC85ED0FFFE51C, DesVault, false, false); // SET_ENTITY_COMPLETELY_DISABLE_COLLISION
                                                    Function.Call((Hash)0x9EBC85ED0FFFE51C, DesVault2, true, false); // SET_ENTITY_COMPLETELY_DISABLE_COLLISION

                                                    // Both destroyed-vault props are played in one
                                                    // synchronized scene at the vault explosion
                                                    // transform, and the scene starts part-way in at
                                                    // phase 0.056.
                                                    VaultExplosionScene = new SynchronizedScene(VaultExplosionPosition, VaultExplosionRotation);
                                                    VaultExplosionScene.Generate(2000);
                                                    VaultExplosionScene.PlayEntity(DesVault, AnimDicts[6], "explosion_vault_01", 1000f, 8f);
                                                    VaultExplosionScene.PlayEntity(DesVault2, AnimDicts[6], "explosion_vault_02", 1000f, 8f);
                                                    VaultExplosionScene.Phase = 0.056f;

                                                }

                                                // If the hide for the damaged-wall model was set up,
                                                // it is removed so that model shows again. The flag
                                                // is cleared so this is only done once.
                                                if (CreatedWallDamageHide == true)
                                                {
                                                    Function.Call(Hash.REMOVE_MODEL_HIDE, 2504.961f, -240.3102f, -70.07f, 25f, Extensions.GetHashKey("ch_prop_ch_vault_wall_damage"), false);
                                                    CreatedWallDamageHide = false;
                                                }

                                                Function.Call(Hash.USE_PARTICLE_FX_ASSET, PtfxAssets[1]);

                                                // A one-shot explosion effect plays from the loaded
                                                // asset at the vault, with scale 1.0.
                                                Function.Call(Hash.START_PARTICLE_FX_NON_LOOPED_AT_COORD, "cut_hs3f_exp_vault", 2505.0f, -238.5f, -70.5f, 0.0f, 0.0f, 0.0f, 1.0f, false, false, false);

                                                Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "vault_door_explosion", 2504.961f, -240.3102f, -70.07f, "dlc_ch_heist_finale_sounds", false, 0, false);

                                                Function.Call(Hash.REMOVE_DECALS_IN_RANGE, 2505f, -238.5f, -70.5f, 8f);

                                                // The controller shakes and the gameplay camera
                                                // shakes at the same moment as the explosion.
                                                Function.Call(Hash.SET_CONTROL_SHAKE, 0, 130, 256);
                                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "LARGE_EXPLOSION_SHAKE", 0.5f);

                                                // The random value is 0 or 1. The player and Belle
                                                // get opposite dictionaries, so they never play the
                                                // same reaction variant: 0 gives the player
                                                // AnimDicts[7] and Belle AnimDicts[8].
                                                int reactVariant = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 2);

                                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, reactVariant == 0 ? AnimDicts[7] : AnimDicts[8], "player_react_explosive", 8f, -8f, -1, 1048576, 0f, false, false, false);
                                                Function.Call(Hash.TASK_PLAY_ANIM, Belle, reactVariant == 0 ? AnimDicts[8] : AnimDicts[7], "player_react_explosive", 8f, -8f, -1, 1048576, 0f, false, false, false);

                                                // Any explosive props still in the world are
                                                // deleted, and the array is set to null so the next
                                                // planting starts from a new allocation.
                                                if (Explosives != null && Explosives.Length > 0)
                                                {

                                                    for (int i = 0; i < Explosives.Length; i++)
                                                    {

                                                        if (Explosives[i] != null && Explosives[i].Exists())
                                                            Explosives[i].Delete();

                                                    }

                                                    Explosives = null;

                                                }

                                                // All assets loaded for the detonation are released
                                                // in the same frame in which they were used.
                                                Extensions.RemoveAnimDict(AnimDicts[6]);
                                                Extensions.RemoveAnimDict(AnimDicts[7]);
                                                Extensions.RemoveAnimDict(AnimDicts[8]);
                                                Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, PtfxAssets[1]);
                                                Extensions.ReleaseNamedScriptAudioBank(ScriptAudioBanks[0]);

                                                // Only this path advances the index. Standing inside
                                                // the radius or never pressing Context keeps the
                                                // route at case 5.
                                                FinaleIndex++;

                                            }

                                        }

                                    }

                                }

                            }

                            break;

                        #endregion

                        #region [ Index: 6 -> Objective 9 - Vault ]

                        case 6:

                            // The explosion scene is disposed once it has finished. VaultControl
                            // runs on every call whether or not the scene is still playing.
                            if (VaultExplosionScene != null)
                            {
                                if (VaultExplosionScene.IsFinished)
                                {
                                    VaultExplosionScene.Dispose();
                                    VaultExplosionScene = null;
                                }
                            }

                            VaultControl();

                            break;

                        #endregion

                        #region [ Index: 7 -> Objective 10 - Exit Vault ]

                        case 7:

                            InnerMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 8 -> Objective 11 - Go back through order checkpoint ]

                        case 8:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 9 -> Objective 12 - Go through vault checkpoint ]

                        case 9:

                            GoThroughMantrapControl(true);

                            break;

                        #endregion

                        #region [ Index: 10 -> Objective 13 - Go back up ]

                        case 10:

                            ExitCasinoObjective();

                            break;

                        #endregion

                        #region [ Index: 11 -> Objective 14 - Leave ]

                        case 11:

                            if (ExitCasinoHinge())
                                FinaleIndex++;

                            break;

                        #endregion

                        #region [ Index: 12 -> Objective 15 - Wait for truck ]

                        case 12:

                            // This route waits for the hinge scene here instead of calling
                            // WaitExitCasinoHinge. When the scene finishes, the screen is faded to
                            // black in a blocking loop, AnimDicts[9] and the scene are released,
                            // and the index advances while the screen stays dark.
                            if (HingeScene.IsFinished)
                            {

                                if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                                    Screen.FadeOut(500);

                                // Blocks frame by frame until fully faded out, so the next handler
                                // starts on a black screen.
                                while (!Screen.IsFadedOut)
                                    Script.Yield();

                                Extensions.RemoveAnimDict(AnimDicts[9]);

                                HingeScene.Dispose();
                                HingeScene = null;

                                FinaleIndex++;

                            }

                            break;

                        #endregion

                        #region [ Index: 13 -> Objective 16 - Go to truck ]

                        case 13:

                            NooseCutsceneControl();

                            break;

                        #endregion

                        #region [ Index: 14 -> Objective 17 - Deliver ]

                        case 14:

                            DeliverToBuyerControl();

                            break;

                        #endregion

                        #region [ Index: 15 -> Objective 18 - Watch Cutscene ]

                        case 15:

                            BuyerCutsceneControl();

                            break;

                            #endregion

                    }

                    break;

                #endregion

                #region [ APPROACH - Celebrity ]

                // Celebrity enters on the casino floor and must first reach the basement. After
                // that its index is the objective number minus 2: for example, index 5 runs
                // objective 7, PlayOpenVaultCutscene.
                case Approaches.Celebrity:

                    switch (FinaleIndex)
                    {

                        #region [ Index: 0 -> Extra Objective 2 - Go to basement ]

                        // This matches Rappel index 2: the index advances as soon as the player is
                        // in Interiors[4].
                        case 0:

                            // The player has reached the destination.

                            if (ChangeLevelObjective(Interiors[4]))
                                FinaleIndex++;

                            Screen.ShowSubtitle("Go to the ~y~basement.");

                            break;

                        #endregion

                        #region [ Index: 1 -> Objective 3 - Go to outer mantrap ]

                        case 1:

                            OuterMantrapControl();

                            break;

                        #endregion 

                        #region [ Index: 2 -> Objective 4 - Go to inner mantrap ]

                        case 2:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 3 -> Objective 5 - Go back through order checkpoint ]

                        case 3:

                            GoThroughMantrapControl(false);

                            break;

                        #endregion

                        #region [ Index: 4 -> Objective 6 - Go to vault ]

                        case 4:

                            GoToVaultControl();

                            break;

                        #endregion

                        #region [ Index: 5 -> Objective 7 - Open vault ]

                        case 5:

                            PlayOpenVaultCutscene();

                            break;

                        #endregion

                        #region [ Index: 6 -> Objective 8 - Open vault cutscene ]

                        case 6:

                            OpenVaultCutsceneControl();

                            break;

                        #endregion

                        #region [ Index: 7 -> Objective 9 - Vault ]

                        case 7:

                            VaultControl();

                            break;

                        #endregion

                        #region [ Index: 8 -> Objective 10 - Exit Vault ]

                        case 8:

                            InnerMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 9 -> Objective 11 - Go back through order checkpoint ]

                        case 9:

                            EnterMantrapControl();

                            break;

                        #endregion

                        #region [ Index: 10 -> Objective 12 - Go through vault checkpoint ]

                        case 10:

                            GoThroughMantrapControl(true);

                            break;

                        #endregion

                        #region [ Index: 11 -> Objective 13 - Go back up ]

                        case 11:

                            ExitCasinoObjective();

                            break;

                        #endregion

                        #region [ Index: 12 -> Objective 14 - Leave ]

                        case 12:

                            if (ExitCasinoHinge())
                                FinaleIndex++;

                            break;

                        #endregion

                        #region [ Index: 13 -> Objective 15 - Wait for truck ]

                        case 13:

                            WaitExitCasinoHinge();

                            break;

                        #endregion

                        #region [ Index: 14 -> Objective 16 - Go to truck ]

                        case 14:

                            NooseCutsceneControl();

                            break;

                        #endregion

                        #region [ Index: 15 -> Objective 17 - Deliver ]

                        case 15:

                            DeliverToBuyerControl();

                            break;

                        #endregion

                        #region [ Index: 16 -> Objective 18 - Watch Cutscene ]

                        case 16:

                            BuyerCutsceneControl();

                            break;

                            #endregion

                    }

                    break;

                #endregion

            }

        }

        /// <summary>
        /// Returns true on the first call that finds the player in the target interior, and removes
        /// both route blips on that call. Callers stop calling once it returns true. If it were
        /// called again, the blips would be created anew.
        /// </summary>
        public bool ChangeLevelObjective(int targetInteriorId)
        {

            // Each blip is created only while its field is null, so repeated calls on later frames
            // reuse the same blips.
            if (ElevatorBlip == null)
            {

                ElevatorBlip = World.CreateBlip(ElevatorPosition);
                ElevatorBlip.Sprite = (BlipSprite)63;
                ElevatorBlip.Color = (BlipColor)66;
                ElevatorBlip.Name = "Elevator";

            }

            if (StairsBlip == null)
            {

                StairsBlip = World.CreateBlip(StairsPosition);
                StairsBlip.Sprite = (BlipSprite)743;
                StairsBlip.Color = (BlipColor)66;
                StairsBlip.Name = "Stairs";

            }

            // The check runs after the blips are created. If the player is already in the target
            // interior, both blips are made and deleted in the same call.
            if (Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character) == targetInteriorId)
            {

                // The existence check comes before the delete. Each field is set to null afterward
                // so that a later call creates new blips instead of using deleted ones.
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

                return true;

            }

            // On false the blips are kept, so the caller can keep calling this on each frame until
            // the player arrives.
            return false;

        }

        #endregion

    }
}
