/*
 * Runs a heist vault's gas sequence and manages the interiors, animation dictionaries and audio
 * banks that the sequence relies on. GasControl is a two-step state machine keyed on
 * GasControlIndex: step 0 waits for the particle asset, raises the alarms, starts three gas
 * emitters and one haze emitter, then advances; step 1 thickens the haze on each call and applies
 * screen effects and damage inside the vault. StopGasPtfxEffects undoes the particle work through
 * the shared GasPtfxEffects and HazePtfxEffect handles. PrepareInteriors, LoadInteriors and
 * UnloadInteriors walk Interiors, InteriorCoords and IPLs in step, and only act when all three
 * arrays have the same length.
 */
using BillsyLiamGTA.Common.SHVDN;
using GTA;
using GTA.Math;
using GTA.Native;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Scaleform.Frontend;
using GTA.UI;

using static BillsyLiamGTA.Common.SHVDN.Ped.EnemyHandler;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        public void GasControl(bool toggle)
        {
            switch (GasControlIndex)
            {
                default:
                    break;
                case 0:
                    {
                        // In step 0 a false toggle does nothing and the index stays at 0; step 1
                        // ignores toggle entirely.
                        if (!toggle) { break; }
                        GTA.Native.Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, PtfxAssets[0]);
                        // The asset request is sent again on every call until loading finishes;
                        // breaking here keeps GasControlIndex at 0, so the next call retries.
                        if (!Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, PtfxAssets[0])) { break; }
                        SetCasinoAlarms(true);
                        // Three slots match the three positions GetGasPtfxPosition defines for
                        // indices 0 to 2.
                        GasPtfxEffects = new int[3];
                        for (int i = 0; i < 3; i++)
                        {
                            StartGasPtfxEffect(i);
                        }
                        // The asset is selected again because StartGasPtfxEffect sets it per call
                        // and the haze start needs it to be current.
                        Function.Call(Hash.USE_PARTICLE_FX_ASSET, PtfxAssets[0]);
                        HazePtfxEffect = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, "scr_ch_finale_vault_haze", 2527f, -238.5f, -71.8f, 0f, 0f, 0f, 1f, false, false, false, true);
                        GasControlIndex++;
                    }
                    break;
                case 1:
                    {
                        // The rate is 0.01 per second of frame time, so the 0.07 threshold is
                        // reached after about 7 seconds and full fill after 100 seconds, whatever
                        // the frame rate.
                        HazeEvolution += Game.LastFrameTime * 0.01f;
                        HazeEvolution = Clamp(HazeEvolution, 0f, 1f);
                        Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, HazePtfxEffect, "fill", HazeEvolution, true);
                        Function.Call(Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION, HazePtfxEffect, "fade", HazeEvolution, true);
                        // The haze value only rises, so this test fails again only when the player
                        // leaves the vault.
                        if (HazeEvolution >= 0.07f && EstIsPlayerPedInsideVault())
                        {
                            // The first qualifying call applies the visual effects without damage;
                            // later calls land in the else branch and drain health.
                            if (!GasEffectsTriggered && Game.Player.Character.IsAlive)
                            {
                                Function.Call(Hash.SET_TRANSITION_TIMECYCLE_MODIFIER, "spectator6", 10f);
                                Function.Call(Hash.SHAKE_GAMEPLAY_CAM, "DRUNK_SHAKE", 1f);
                                GasEffectsTriggered = true;
                            }
                            else
                            {
                                // Health drops by 0.05 per call, so the damage rate depends on how
                                // often GasControl runs.
                                Game.Player.Character.HealthFloat -= 0.05f;
                                if (Game.Player.Character.IsDead)
                                {
                                    // Clearing the flag on death lets the screen effects apply
                                    // again once the player is alive in the gas.
                                    GasEffectsTriggered = false;
                                }
                            }
                        }
                        else if (GasEffectsTriggered)
                        {
                            // This path undoes both effects started above when the player leaves
                            // the vault.
                            Function.Call(Hash.SET_TRANSITION_OUT_OF_TIMECYCLE_MODIFIER, 1f);
                            Function.Call(Hash.STOP_GAMEPLAY_CAM_SHAKING, false);
                            GasEffectsTriggered = false;
                        }
                    }
                    break;
            }
        }
        public void ResetFrontendScriptGlobals()
        {
            ScriptApproachSelection = 0;
            ScriptOutfitSelection = 0;
            ScriptWeaponLoadoutSelection = 0;
        }
        public void FuckOffFrontend()
        {
            // The null-conditional call allows this to run when no lobby menu exists.
            FrontendLobbyMenu?.Release(false);
            FrontendLobbyMenu = null;
            ResetFrontendScriptGlobals();
        }
        /// <summary>
        /// Bounds the value to [min, max]; for example 1.2 with bounds 0 and 1 returns 1, and -0.3
        /// returns 0.
        /// </summary>
        private float Clamp(float value, float min, float max)
        {
            if(value > max)
            {
                return max;
            }
            else if(value < min)
            {
                return min;
            }
            return value;
        }


        /// <summary>
        /// Expects GasPtfxEffects to be allocated and the asset loaded, as step 0 of GasControl
        /// ensures.
        /// </summary>
        private void StartGasPtfxEffect(int index)
        {
            Function.Call(Hash.USE_PARTICLE_FX_ASSET, PtfxAssets[0]);
            // Position and rotation come from the index-keyed helpers below, and each is computed
            // once per axis.
            GasPtfxEffects[index] = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_AT_COORD, "scr_ch_finale_poison_gas", GetGasPtfxPosition(index).X, GetGasPtfxPosition(index).Y, GetGasPtfxPosition(index).Z, GetGasPtfxRotation(index).X, GetGasPtfxRotation(index).Y, GetGasPtfxRotation(index).Z, 1f, false, false, false, true);
            Function.Call(Hash.SET_PARTICLE_FX_LOOPED_COLOUR, GasPtfxEffects[index], 255f, 255f, 255f, true);
            Function.Call(Hash.SET_PARTICLE_FX_LOOPED_ALPHA, GasPtfxEffects[index], 255f);
        }
        private Vector3 GetGasPtfxRotation(int index)
        {
            // Only emitter 1 is turned 90 degrees about Z; the other two keep zero rotation.
            if (index == 1)
            {
                return new Vector3(0f, 0f, 90f);
            }
            return new Vector3(0f, 0f, 0f);
        }
        private Vector3 GetGasPtfxPosition(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector3(2521f, -226.2f, -71.7f);
                case 1:
                    return new Vector3(2533.4f, -238.5f, -71.7f);
                case 2:
                    return new Vector3(2521f, -250.9f, -71.7f);
                default:
                    // Any index other than 0 to 2 falls back to the world origin.
                    return new Vector3(0f, 0f, 0f);
            }
        }
        /// <summary>
        /// Fixed offset; it differs from GetLongAttachOffset only in Y, -0.05 against -0.172.
        /// </summary>
        private Vector3 GetShortAttachOffset()
        {
            return new Vector3(0.015f, -0.05f, 0f);
        }
        private Vector3 GetLongAttachOffset()
        {
            return new Vector3(0.015f, -0.172f, 0f);
        }
        private void StopGasPtfxEffects()
        {
            // The null-conditional length test skips the loop both when no effects were started
            // and when they were already stopped.
            if (GasPtfxEffects?.Length > 0)
            {
                foreach (int i in GasPtfxEffects)
                {
                    if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, i))
                    {
                        Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, i);
                    }
                }
                // Clearing the array means a later step 0 run allocates new handles.
                GasPtfxEffects = null;
            }
            if (Function.Call<bool>(Hash.DOES_PARTICLE_FX_LOOPED_EXIST, HazePtfxEffect))
            {
                Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, HazePtfxEffect);
                // The haze handle is zeroed only when the effect still existed.
                HazePtfxEffect = 0;
            }
            if (PtfxAssets?.Length > 0)
            {
                foreach (string s in PtfxAssets)
                {
                    // Each loaded asset is released, not only PtfxAssets[0], which GasControl
                    // uses.
                    if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, s))
                    {
                        Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, s);
                    }
                }
            }
        }
        public void SetCasinoAlarms(bool toggle)
        {
            // The action music starts only once, because TriggeredActionScore is never cleared
            // here, not even when alarms are switched off.
            if (toggle && !TriggeredActionScore)
            {
                GTA.Native.Function.Call(Hash.TRIGGER_MUSIC_EVENT, "MP_CHF_ACTION");
                TriggeredActionScore = true;
            }
            // Both the exterior and interior alarm zones follow toggle, with the persistent flag
            // set.
            Function.Call(Hash.SET_AMBIENT_ZONE_STATE_PERSISTENT, "AZ_H3_Casino_Alarm_Zone_01_Exterior", toggle, true);
            Function.Call(Hash.SET_AMBIENT_ZONE_STATE_PERSISTENT, "AZ_H3_Casino_Alarm_Zone_02_Interior", toggle, true);
            // The local Alerted field and the enemy handler's alerted flag are kept in step with
            // the alarm state.
            Alerted = toggle;
            BillsyLiamGTA.Common.SHVDN.Ped.EnemyHandler.SetAlertedFlag(toggle);
        }
        private bool PrepareInteriors()
        {
            // When Interiors is null or the lengths differ, nothing is resolved and the method
            // still returns true.
            if(Interiors != null && Interiors.Length == InteriorCoords.Length && InteriorCoords.Length == IPLs.Length)
            {
                for (int i = 0; i < Interiors.Length; i++)
                {
                    Vector3 vInterior = InteriorCoords[i];
                    string sIPL = IPLs[i];
                    // Each handle is looked up from the coordinate and IPL at the same index.
                    Interiors[i] = Function.Call<int>(Hash.GET_INTERIOR_AT_COORDS_WITH_TYPE, vInterior.X, vInterior.Y, vInterior.Z, sIPL);
                    // Stops at the first invalid interior and returns false; handles already
                    // resolved stay stored.
                    if (!Function.Call<bool>(Hash.IS_VALID_INTERIOR, Interiors[i])) { return false; }
                }
            }
            return true;
        }
        private void LoadInteriors()
        {
            if (Interiors != null && Interiors.Length == InteriorCoords.Length && InteriorCoords.Length == IPLs.Length)
            {
                for (int i = 0; i < Interiors.Length; i++)
                {
                    // Pins only the handles PrepareInteriors stored, under the same length check.
                    Function.Call(Hash.PIN_INTERIOR_IN_MEMORY, Interiors[i]);
                }
            }
        }
        private Vector3 GetPlayerPedHeistInitializePosition()
        {
            // Each approach maps to one fixed InteriorCoords index; any approach not listed
            // returns Vector3.Zero.
            switch (Approach)
            {
                case Approaches.Rappel:
                    return InteriorCoords[6];
                case Approaches.Lucky:
                    return InteriorCoords[4];
                case Approaches.MainEntrance:
                    return InteriorCoords[7];
                case Approaches.Sewer:
                    return InteriorCoords[0];
                case Approaches.Celebrity:
                    return InteriorCoords[2];
                default:
                    return Vector3.Zero;
            }
        }
        public void UnloadInteriors()
        {
            if (Interiors != null)
            {
                if (Interiors.Length == InteriorCoords.Length && Interiors.Length == IPLs.Length)
                {
                    for (int i = 0; i < Interiors.Length; i++)
                    {
                        int iInterior = Interiors[i];
                        string sIPL = IPLs[i];
                        // Only interiors reported ready are unpinned and zeroed; the IPL check
                        // below runs either way.
                        if (Function.Call<bool>(Hash.IS_INTERIOR_READY, iInterior))
                        {
                            // Index 4 alone gets its vault dressing entity set turned off before
                            // unpinning.
                            if (i == 4 && Function.Call<bool>(Hash.IS_INTERIOR_ENTITY_SET_ACTIVE, iInterior, "set_vault_dressing"))
                            {
                                Function.Call(Hash.DEACTIVATE_INTERIOR_ENTITY_SET, iInterior, "set_vault_dressing");
                            }
                            Function.Call(Hash.UNPIN_INTERIOR, iInterior);
                            Interiors[i] = 0;
                        }
                        if (Function.Call<bool>(Hash.IS_IPL_ACTIVE, sIPL))
                        {
                            Function.Call(Hash.REMOVE_IPL, sIPL);
                        }
                    }
                }
                // Interiors is cleared even when the lengths differed and nothing was unpinned.
                Interiors = null;
            }
            if(CreatedWallDamageHide)
            {
                // Removes the model hide for the vault wall damage prop within a 25-unit radius of
                // the vault wall, guarded by CreatedWallDamageHide.
                Function.Call(Hash.REMOVE_MODEL_HIDE, 2504.961f, -240.3102f, -70.07f, 25f, BillsyLiamGTA.Common.SHVDN.Elements.Extensions.GetHashKey("ch_prop_ch_vault_wall_damage"), false);
                CreatedWallDamageHide = false;
            }
        }
        public void RemoveAnimDicts()
        {
            if (AnimDicts?.Length > 0)
            {
                foreach (var item in AnimDicts)
                {
                    // Only dictionaries reported as loaded are removed.
                    if (item.HasAnimDictLoaded())
                    {
                        item.RemoveAnimDict();
                    }
                }
            }
        }
        public void ReleaseScriptAudioBanks()
        {
            if (ScriptAudioBanks?.Length > 0)
            {
                foreach (var item in ScriptAudioBanks)
                {
                    // Unlike the animation dictionaries, banks are released without first checking
                    // a loaded state.
                    item.ReleaseNamedScriptAudioBank();
                }
            }
        }
    }
}
