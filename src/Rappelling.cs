/*
 * Drives a scripted rappel for one ped down one of two fixed ropes, plus a scripted camera that
 * follows the descent when the ped is the player. Control is called each frame. On its first call
 * it creates the rope, places the ped and starts the rappel task; after that it updates the
 * player's camera and reports done once the task has finished. CamControl turns the ped's height,
 * between its start point and a ground height of -80, into a 0-to-1 progress value that blends the
 * camera's field of view, rotation and attachment offset. Dispose undoes the setup and clears the
 * start time, so the next Control call sets up again.
 */
#region Usings

using BillsyLiamGTA.Common.SHVDN;
using GTA;
using GTA.Math;
using GTA.Native;

#endregion

namespace DorbeRex {
    public class Rappelling {
        /// <summary>
        /// Indices 0 and 1 of this array and of PedPositions are the two rope slots passed in as
        /// index; any other index throws.
        /// </summary>
        private readonly Vector3[] RopePositions = {
            new Vector3(2572.225f, -254.2f,  -64.8f), // Left
            new Vector3(2573.575f, -254.2f,  -64.8f)  // Right
        };

        private readonly Vector3 RopeRotation = new Vector3(-90f, 90f, -90f);

        /// <summary>
        /// Used for both length arguments of ADD_ROPE.
        /// </summary>
        private const float RopeLength = 78f;
        private const float PedHeading = 178.5f;

        private readonly Vector3[] PedPositions = {
            new Vector3 ( 2572.35f, -255.4523f, -73.3f ), // Left
            new Vector3 ( 2573.575f, -255.4523f, -73.3f ) // Right
        };

        private const string ClipSet = "clipset@anim_heist@hs3f@ig1_rappel@male";
        private int Rope;
        /// <summary>
        /// Zero means the rappel is not set up yet. Control runs its one-time setup while this is
        /// zero, and Dispose sets it back to zero.
        /// </summary>
        private int StartedGameTime;
        /// <summary>
        /// Records that the minimap was locked, so Dispose unlocks it only in that case.
        /// </summary>
        private bool HasLockedMinimapAngle;

        public Camera Cam { get; protected set; }

        /// <summary>
        /// Linear blend: amount 0 gives start, 1 gives end and 0.5 gives the midpoint; LerpFloat
        /// does the same for single values.
        /// </summary>
        private Vector3 LerpVector(Vector3 start, Vector3 end, float amount) {
            return (1f - amount) * start + amount * end;
        }

        private float Clamp(float value, float min, float max) {
            if (value > max) {
                return max;
            }

            if (value < min) {
                return min;
            }

            return value;
        }
        
        private float LerpFloat(float start, float end, float amount) {
            return (1f - amount) * start + amount * end;
        }

        public void CamControl(Ped ped, int index) {
            Vector3 currentPos = ped.Position;
            Vector3 camPosition = new Vector3(2572.8652f, -255.7304f, -61.8246f);
            // This is the offset of the fixed start camera from a point 5 units above the left ped
            // position (-73.3 + 5 = -68.3). It is used as the attachment offset at progress 0.
            Vector3 startOffset = camPosition - new Vector3(2572.35f, -255.4523f, -68.3f);
            Vector3 startRotation = new Vector3(-90f, 0f, -0.6775f);
            float groundZ = -80f;
            Vector3 startPos = PedPositions[index];
            // Both distances are negative while the ped is above ground Z. Starting at -73.3 gives
            // a total of -6.7; at a height of -76.65 the remaining distance is -3.35, so progress
            // is 1 - 0.5 = 0.5.
            float totalDistance = groundZ - startPos.Z;
            float remainingDistance = groundZ - currentPos.Z;

            Vector3 endOffset = new Vector3(0.1772f, -1.044f, 4.12f);
            Vector3 endRotation = new Vector3(-76.443f, -0.1192f, 0.3766f);
            float startFov = 37.5631f;
            float endFov = 27.2602f;

            if (Cam == null) {
                // The camera is created only once the ped reports a non-zero extracted
                // displacement, meaning the descent animation has begun. The frame that creates it
                // returns without blending.
                if (Function.Call<Vector3>(Hash.GET_PED_EXTRACTED_DISPLACEMENT, ped, false).Length() != 0f) {
                    Cam = Camera.Create(ScriptedCameraNameHash.DefaultScriptedCamera, camPosition, startRotation, startFov);
                    ScriptCameraDirector.StartRendering();
                }
                return;
            }

            if (Cam.Exists()) {
                float progress = 1f - remainingDistance / totalDistance;
                // Clamped because the ped can stand above its start point (progress below 0) or
                // below ground Z (progress above 1).
                progress = Clamp(progress, 0f, 1f);
                Cam.FieldOfView = LerpFloat(startFov, endFov, progress);
                Cam.Rotation = LerpVector(startRotation, endRotation, progress);

                // The end offset is shifted by the horizontal gap between the ped's position and
                // its lower spine bone, and Z is left alone. endOffset is rebuilt on every call,
                // so this correction does not build up.
                var bonePosition = ped.Bones[Bone.SkelSpine0].Position;
                Vector3 spineOffset = currentPos - bonePosition;
                endOffset.X -= spineOffset.X;
                endOffset.Y -= spineOffset.Y;
                Cam.AttachTo(ped, LerpVector(startOffset, endOffset, progress));
                // The hand shake starts once the ped moves and is not restarted while one is
                // already running.
                if (ped.Speed != 0f && !Cam.IsShaking) {
                    Cam.Shake(CameraShake.Hand, 0.5f);
                }
            }
        }

        /// <summary>
        /// Called every frame for one rope slot (0 or 1). The first call loads the clip set, makes
        /// the rope, puts the ped at the top and starts the descent; done is set once the ped has
        /// reached the bottom.
        /// </summary>
        public void Control(Ped ped, int index, ref bool done) {
            if (StartedGameTime == 0) {
                ModProcess.LoadClipSet(ClipSet);
                Vector3 rope = RopePositions[index];
                // The rope handle is kept both for the rappel task and for Dispose.
                Rope = Function.Call<int>(Hash.ADD_ROPE, rope.X, rope.Y, rope.Z, RopeRotation.X, RopeRotation.Y, RopeRotation.Z, RopeLength, 4, RopeLength, 1f, 0f, false, false, false, 1f, false, 0);
                // The ped is put exactly at the slot's start point before the task begins, because
                // CamControl measures progress from that height.
                ped.PositionNoOffset = PedPositions[index];
                ped.Heading = PedHeading;
                Function.Call(Hash.TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE, ped, rope.X, rope.Y, rope.Z, PedPositions[index].X, PedPositions[index].Y, PedPositions[index].Z, -80f, Rope, ClipSet, 1, 0);
                StartedGameTime = Game.GameTime;
                // The minimap is locked to the descent heading only for the player's ped.
                if (ped == Game.Player.Character) {
                    Function.Call(Hash.LOCK_MINIMAP_ANGLE, (int)PedHeading);
                    HasLockedMinimapAngle = true;
                }
            }

            if (ped == Game.Player.Character) {
                CamControl(ped, index);
            }

            // done is only ever set to true here; the caller has to clear it.
            if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, ped, Function.Call<int>(Hash.GET_HASH_KEY, "SCRIPT_TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE")) == (int)ScriptTaskStatus.Finished) {
                done = true;
            }
        }

        public unsafe void Dispose() {
            if (HasLockedMinimapAngle) {
                Function.Call(Hash.UNLOCK_MINIMAP_ANGLE);
                HasLockedMinimapAngle = false;
            }

            if (Cam != null && Cam.Exists()) {
                ScriptCameraDirector.StopRendering(false);
                Cam.Delete();
            }

            Cam = null;

            // The handle is copied into a local so that its address can be passed to the rope
            // natives, which take a pointer.
            int ropeHandle = Rope;
            if (Function.Call<bool>(Hash.DOES_ROPE_EXIST, (void*)&ropeHandle)) {
                Function.Call(Hash.DELETE_ROPE, (void*)&ropeHandle);
                Rope = 0;
            }

            StartedGameTime = 0;

            if (Function.Call<bool>(Hash.HAS_CLIP_SET_LOADED, ClipSet))
                Function.Call(Hash.REMOVE_CLIP_SET, ClipSet);
        
            // The heist camera and the mission flag are switched off if they are active, whether
            // or not this instance turned them on.
            if (Function.Call<bool>(Hash.IS_MP_HEIST_CAM_ACTIVE))
                Function.Call(Hash.DEACTIVATE_MP_HEIST_CAM);

            if (Function.Call<bool>(Hash.IS_MISSION_FLAG, "FMMC", 3))
                Function.Call(Hash.SET_MISSION_FLAG, false);
        }
    }
}
