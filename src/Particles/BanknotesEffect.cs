/*
 * Spawns a one-shot banknote particle burst on a ped when a bullet passes near its pelvis. Process
 * is meant to be called repeatedly. It requests the named particle asset on each call and does
 * nothing until the asset has loaded. It then tests three small spheres offset from the pelvis
 * bone for bullets and, if any sphere is hit, plays the effect on the ped. Dispose unloads the
 * asset if it is loaded.
 */
#region Usings

using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Linq;

#endregion

namespace DorbeRex.Particles {
    public class BanknotesEffect {
        public const string PtfxAssetName = "scr_ornate_heist";
        public const string EffectName = "scr_heist_ornate_banknotes";
        /// <summary>
        /// Radius, in world units, of each sphere tested for bullets around the three probe points.
        /// </summary>
        public const float BulletAreaRadius = 0.175f;

        public void Process(Ped ped) {
            if (ped != null && ped.Exists()) {
                Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, PtfxAssetName);
                if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, PtfxAssetName)) {
                    // These are offsets from the pelvis bone. For a ped that is not on a bike and
                    // is neither freemode model, they stay at zero, so all three probes sit on the
                    // bone itself.
                    Vector3[] offsets = new Vector3[3];

                    if (!ped.IsOnBike) {
                        switch (ped.Model.Hash) {
                            case (int)PedHash.FreemodeFemale01:
                                offsets[0] = new Vector3(-0.19f, -0.13f, -0.19f);
                                offsets[1] = new Vector3(-0.13f, -0.16f, -0.01f);
                                offsets[2] = new Vector3(-0.1f, -0.16f, 0.11f);
                                break;

                            case (int)PedHash.FreemodeMale01:
                                offsets[0] = new Vector3(-0.18f, -0.19f, -0.15f);
                                offsets[1] = new Vector3(-0.13f, -0.19f, 0f);
                                offsets[2] = new Vector3(-0.09f, -0.17f, 0.16f);
                                break;
                        }
                    } else {
                        // On a bike the same offsets are used for any model: they keep the female
                        // set's Y and Z, with X moved back by 0.08 to 0.09.
                        offsets[0] = new Vector3(-0.27f, -0.13f, -0.19f);
                        offsets[1] = new Vector3(-0.22f, -0.16f, -0.01f);
                        offsets[2] = new Vector3(-0.19f, -0.16f, 0.11f);
                    }

                    Vector3[] boneCoords = new Vector3[3];
                    bool[] bulletHits = new bool[3];

                    if (boneCoords.Length == bulletHits.Length) {
                        for (int i = 0; i < boneCoords.Length; i++) {
                            // Each probe point is the pelvis position plus its offset. A hit means
                            // a bullet lies within BulletAreaRadius of that point.
                            boneCoords[i] = Function.Call<Vector3>(Hash.GET_PED_BONE_COORDS, ped, Bone.SkelPelvis, offsets[i].X, offsets[i].Y, offsets[i].Z);
                            bulletHits[i] = Function.Call<bool>(Hash.IS_BULLET_IN_AREA, boneCoords[i].X, boneCoords[i].Y, boneCoords[i].Z, BulletAreaRadius, false);
                        }
                    }

                    // One hit among the three probes is enough to fire the effect; with no hits,
                    // nothing is spawned on this call.
                    if (bulletHits.Any(p => p)) {
                        Function.Call(Hash.PROCESS_ENTITY_ATTACHMENTS, ped);

                        // The burst is placed behind the ped, or above and less far back when the
                        // ped is on a bike.
                        Vector3 effectOffset = new Vector3(-0.1f, -0.3f, 0f);
                        if (ped.IsOnBike) {
                            effectOffset = new Vector3(0f, -0.1f, 0.2f);
                        }

                        Function.Call(Hash.USE_PARTICLE_FX_ASSET, PtfxAssetName);
                        // The effect is non-looped, so every call that finds a hit spawns a new
                        // burst that ends by itself; scale is 1 and no axis is flipped.
                        Function.Call(Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY, EffectName, ped, effectOffset.X, effectOffset.Y, effectOffset.Z, 0f, 0f, 0f, 1f, false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the asset is not loaded; bursts that were already started are not
        /// stopped here.
        /// </summary>
        public void Dispose() {
            if (Function.Call<bool>(Hash.HAS_NAMED_PTFX_ASSET_LOADED, PtfxAssetName)) {
                Function.Call(Hash.REMOVE_NAMED_PTFX_ASSET, PtfxAssetName);
            }
        }
    }
}
