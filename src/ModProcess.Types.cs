/*
 * Holds nested types and shared data for the partial script class. These are an abort handler that
 * releases resources, the approach enumeration, a table of animation dictionaries, and a struct
 * that plays one mantrap card-swipe synchronized scene for a ped with a keycard prop. Play builds
 * a new scene on every call but keeps the keycard prop between calls. Dispose resets all six
 * fields so the slot can be filled again.
 */
#region Usings

using DorbeRex.Particles;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System;
using Control = GTA.Control;

#endregion

namespace DorbeRex {
    public partial class ModProcess : Script {
        /// <summary>
        /// Runs when the script is aborted, so that CleanUp releases whatever the script created.
        /// </summary>
        private void OnAborted(object sender, EventArgs e) => CleanUp();

        /// <summary>
        /// Invalid is pinned to -1, so the real approaches number from 0 (Rappel) to 4 (Celebrity).
        /// </summary>
        public enum Approaches {
            Invalid = -1,
            Rappel,
            Lucky,
            MainEntrance,
            Sewer,
            Celebrity
        }

        /// <summary>
        /// Other code reads this array by index, so entries must keep their order; the card-swipe
        /// struct below reads index 3 for both the ped clip and the keycard clip.
        /// </summary>
        private static readonly string[] AnimDicts = {
            "ANIM@HEISTS@HEIST_CORONA@SINGLE_TEAM",
            "ANIM_HEIST@HS3F@IG1_DAILY_STORAGE@MALE@",
            "ANIM_HEIST@HS3F@IG6_PUSH_BUTTON@MALE@",
            "ANIM_HEIST@HS3F@IG3_CARDSWIPE_INSYNC@MALE@",
            "ANIM_HEIST@HS3F@IG8_VAULT_EXPLOSIVES@LEFT@MALE@",
            "ANIM_HEIST@HS3F@IG8_VAULT_EXPLOSIVES@RIGHT@MALE@",
            "ANIM_HEIST@HS3F@IG8_VAULT_DOOR_EXPLOSION@",
            "ANIM_HEIST@HS3F@IG8_VAULT_EXPLOSIVE_REACT@LEFT@MALE@",
            "ANIM_HEIST@HS3F@IG8_VAULT_EXPLOSIVE_REACT@RIGHT@MALE@",
            "ANIM@DOOR_TRANS@HINGE_R@",
            "ANIM@GANGOPS@HANGER@FUSE_BOX@"
        };

        public struct MantrapCardSwipeData {
            public int Id;
            public SynchronizedScene Scene;
            public Prop Keycard;
            public Vector3 Position;
            public Vector3 Rotation;
            public string[] Clips;

            /// <summary>
            /// i picks the ped clip from Clips, so Clips must have an entry at i; the keycard plays
            /// the clip of the same name plus the suffix _keycard, so clip X gives X_keycard.
            /// </summary>
            public void Play(Ped ped, int i, bool looped = false) {
                Scene = new SynchronizedScene(Position, Rotation);
                Scene.Generate();
                Scene.PlayPed(ped, AnimDicts[3], Clips[i]);

                // The keycard prop is created only when none is held, at the ped's position, and
                // later calls reuse it until Dispose clears it.
                if (Keycard == null) Keycard = World.CreateProp("ch_prop_vault_key_card_01a", ped.Position, false, false);
                if (Keycard != null && Keycard.Exists()) {
                    Keycard.IsVisible = true;
                    Keycard.IsCollisionEnabled = false;
                    Keycard.IsInvincible = true;
                    Scene.PlayEntity(Keycard, AnimDicts[3], Clips[i] + "_keycard", 8f, 8f);
                }

                Scene.IsLooped = looped;
            }

            /// <summary>
            /// Returns false before the first Play and after Dispose, while Scene is null.
            /// </summary>
            public bool Finished() => Scene != null && Scene.IsFinished;

            public void Dispose() {
                Id = 0;
                Scene?.Dispose();
                Scene = null;
                if (Keycard != null && Keycard.Exists()) {
                    Keycard.Delete();
                }
                Keycard = null;
                Position = Vector3.Zero;
                Rotation = Vector3.Zero;
                Clips = null;
            }
        }
    }
}
