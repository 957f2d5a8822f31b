// Replacement for the helper library's SynchronizedScene: drives the stand-in game's synchronized scenes.
using GTA;
using GTA.Math;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Ped
{
    public class SynchronizedScene
    {
        [System.Flags]
        public enum PlaybackFlags
        {
            None = 0, UsePhysics = 1, DontInterrupt = 4, HideWeapon = 16, AbortOnDeath = 32,
            NetDisregardAttachmentChecks = 256, ExitTaskOnFinish = 1024, UseMoverExtraction = 4096
        }

        public enum RagdollBlockingFlags { None = 0 }

        private readonly Vector3 position, rotation;
        private Sim.Scene scene;
        private bool looped;

        public SynchronizedScene(Vector3 position, Vector3 rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public SynchronizedScene(Entity entity) : this(entity.Position, entity.Rotation) { }

        /// <summary>Starts a new scene at the position, not looped; a scene this object made before is dropped.</summary>
        public void Generate(int holdLastFrameMs = 0)
        {
            Dispose();
            looped = false;
            scene = new Sim.Scene { Handle = Sim.NextHandle(), Position = position, Rotation = rotation, Looped = looped };
            Sim.State.Scenes[scene.Handle] = scene;
        }

        /// <summary>
        /// Blend, flag and mover arguments are ignored here; the game's scene task applies them.
        /// </summary>
        public void PlayPed(GTA.Ped ped, string dict, string clip, float blendIn = 8f, float blendOut = -8f,
            PlaybackFlags playbackFlags = PlaybackFlags.None, RagdollBlockingFlags ragdollFlags = RagdollBlockingFlags.None, float moverBlendDelta = 1000f) =>
            Join(ped, dict, clip);

        public void PlayEntity(Entity entity, string dict, string clip, float blendIn = 8f, float blendOut = -8f,
            PlaybackFlags playbackFlags = PlaybackFlags.None, float moverBlendDelta = 1000f) =>
            Join(entity, dict, clip);

        /// <summary>
        /// Ignores dict and clip; the game would play that camera clip.
        /// </summary>
        public void PlayCam(string dict, string clip) => Sim.State.ScriptCamsRendering = true;

        private void Join(Entity entity, string dict, string clip)
        {
            if (scene == null) Generate();
            foreach (Sim.Scene other in Sim.State.Scenes.Values) other.Members.RemoveAll(m => m.entity == entity);
            if (entity is GTA.Ped ped) Sim.ClearTasks(ped);
            scene.Members.Add((entity, dict, clip));
            entity.position = position;
            entity.Rotation = rotation;
        }

        public float Phase
        {
            get => scene?.Phase ?? 0f;
            set { if (scene != null) scene.Phase = value; }
        }

        public bool IsLooped
        {
            set
            {
                looped = value;
                if (scene != null) scene.Looped = value;
            }
        }

        /// <summary>A scene runs until it is disposed; once through, it holds its last frame.</summary>
        public bool IsRunning => scene != null && Sim.State.Scenes.ContainsKey(scene.Handle);

        public bool IsFinished => scene != null && !scene.Looped && scene.Phase >= 1f;

        public void Dispose()
        {
            if (scene == null) return;
            Sim.State.Scenes.Remove(scene.Handle);
            scene = null;
        }
    }
}
