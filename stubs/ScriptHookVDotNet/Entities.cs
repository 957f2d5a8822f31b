// Stand-in for ScriptHookVDotNet's entity, blip and camera classes: plain state kept in the stand-in game's tables.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;
using GTA.StandIn;

namespace GTA
{
    public abstract class PoolObject
    {
        public int Handle { get; internal set; }
        public abstract bool Exists();
        public abstract void Delete();
    }

    public struct Model
    {
        public Model(int hash) { Hash = hash; }
        public Model(string name) { Hash = name == null ? 0 : Sim.HashKey(name); }
        public Model(PedHash hash) : this((int)hash) { }

        public int Hash { get; }

        public static implicit operator Model(string name) => new Model(name);
        public static implicit operator Model(int hash) => new Model(hash);
        public static implicit operator Model(PedHash hash) => new Model((int)hash);
        public static implicit operator Model(VehicleHash hash) => new Model((int)hash);
        public static bool operator ==(Model a, Model b) => a.Hash == b.Hash;
        public static bool operator !=(Model a, Model b) => a.Hash != b.Hash;
        public override bool Equals(object obj) => obj is Model m && m.Hash == Hash;
        public override int GetHashCode() => Hash;
        public override string ToString() => Sim.ModelName(Hash);
    }

    public struct RelationshipGroup
    {
        internal int Hash;
    }

    public abstract class Entity : PoolObject
    {
        internal Model model;
        internal Vector3 position, rotation;
        internal float health = 200f;
        internal bool dynamic = true;
        internal bool damaged;

        public Model Model => model;
        public Vector3 Position { get => position; set => Sim.Move(this, value); }
        public Vector3 PositionNoOffset { set => Sim.Move(this, value); }
        public Vector3 Rotation { get => rotation; set => rotation = value; }
        public float Heading { get => rotation.Z; set => rotation.Z = value; }
        public float Speed { get; internal set; }
        public int Health { get => (int)health; set => health = value; }
        public float HealthFloat { get => health; set => health = value; }
        public bool IsDead => health <= 0f;
        public bool IsAlive => !IsDead;
        public bool IsOnFire { get; internal set; }
        public bool IsVisible { get; set; } = true;
        public bool IsCollisionEnabled { get; set; } = true;
        public bool IsInvincible { get; set; }
        public bool IsPositionFrozen { get; set; }
        public bool IsCollisionProof { get; set; }
        public bool CanBeClimbed { get; set; } = true;
        public bool AllowsFreezeWaitingOnCollision { get; set; }
        internal bool freezeWaitingOnCollision;
        public void SetShouldFreezeWaitingOnCollision(bool toggle) => freezeWaitingOnCollision = toggle;

        public Vector3 GetOffsetPosition(Vector3 offset) => position + Sim.Rotate(offset, rotation.Z);

        public Blip AddBlip() => Sim.AddBlip(position, this);

        public override bool Exists() => Sim.Entities.TryGetValue(Handle, out Entity e) && e == this;
        public override void Delete() => Sim.Remove(this);
        public override string ToString() => $"{GetType().Name.ToLowerInvariant()} {model} #{Handle}";
    }

    public sealed class Ped : Entity
    {
        internal readonly Dictionary<int, (int drawable, int texture)> components = new Dictionary<int, (int, int)>();
        internal Sim.PedTask task;
        internal bool inCover;
        internal Vehicle vehicle;
        internal int MaxHealth = 200, Group;
        internal string MovementClipSet, StrafeClipSet;

        internal Ped() { Task = new TaskInvoker(this); Weapons = new WeaponCollection(this); Bones = new PedBoneCollection(this); }

        public TaskInvoker Task { get; }
        public WeaponCollection Weapons { get; }
        public PedBoneCollection Bones { get; }
        /// <summary>
        /// IsOnBike, IsSprinting and IsJumping are fixed at false here, where ScriptHookVDotNet
        /// asks the game for the ped's state.
        /// </summary>
        public bool IsOnBike => false;
        public bool IsSprinting => false;
        public bool IsJumping => false;
        public bool CanSwitchWeapons { get; set; } = true;
        public bool BlockPermanentEvents { get; set; }
        public bool CanRagdoll { get; set; } = true;
        public bool CanBeTargetted { get; set; } = true;
        public RelationshipGroup RelationshipGroup { get; set; }
        public bool IsPainAudioEnabled { get; set; } = true;
        public float SeeingRange { get; set; } = 7f;
        public float VisualFieldPeripheralRange { get; set; } = 7f;
        public Vehicle CurrentVehicle => vehicle != null && vehicle.Exists() ? vehicle : null;
        public bool IsInVehicle() => CurrentVehicle != null;

        /// <summary>
        /// The seat is ignored and the ped is only linked to the vehicle and moved to its position,
        /// whereas the game seats the ped in the given seat.
        /// </summary>
        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            this.vehicle = vehicle;
            Sim.Move(this, vehicle.Position);
        }

        /// <summary>
        /// tiedToScript is ignored, and the copy is a new ped with the same model, place, heading
        /// and component entries rather than a clone made by the game.
        /// </summary>
        public Ped Clone(bool tiedToScript)
        {
            Ped clone = World.CreatePed(model, position, rotation.Z);
            foreach (var c in components) clone.components[c.Key] = c.Value;
            return clone;
        }
    }

    public class Prop : Entity
    {
        internal Prop() { }
    }

    public sealed class Vehicle : Entity
    {
        internal Vehicle() { }

        public VehicleModCollection Mods { get; } = new VehicleModCollection();
        public VehicleLockStatus LockStatus { get; set; } = VehicleLockStatus.Unlocked;
        public bool IsBeingBroughtToHalt { get; private set; }
        /// <summary>
        /// The stopping distance is ignored and the speed drops to zero at once, unlike the game,
        /// which slows the vehicle over that distance.
        /// </summary>
        public void BringToHalt(float stoppingDistance = 0f) { IsBeingBroughtToHalt = true; Speed = 0f; }
        public void StopBringingToHalt() => IsBeingBroughtToHalt = false;
    }

    public sealed class VehicleModCollection
    {
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
    }

    public sealed class TaskInvoker
    {
        private readonly Ped ped;
        internal TaskInvoker(Ped ped) { this.ped = ped; }
        public void ClearAll() => Sim.ClearTasks(ped);
        /// <summary>
        /// Same as ClearAll here; in ScriptHookVDotNet, ClearAllImmediately also cuts the ped's
        /// current animation at once.
        /// </summary>
        public void ClearAllImmediately() => Sim.ClearTasks(ped);
    }

    public sealed class WeaponCollection
    {
        private readonly Ped ped;
        internal readonly Dictionary<WeaponHash, int> ammo = new Dictionary<WeaponHash, int>();
        internal readonly HashSet<(uint weapon, int component)> components = new HashSet<(uint, int)>();
        internal WeaponHash current = WeaponHash.Unarmed;

        internal WeaponCollection(Ped ped) { this.ped = ped; }

        public void Give(WeaponHash weapon, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            ammo[weapon] = ammo.TryGetValue(weapon, out int had) ? had + ammoCount : ammoCount;
            if (equipNow) current = weapon;
            if (ped == Game.Player.Character) Sim.Print("player", $"weapon given {weapon} ({ammoCount})");
        }

        public void Select(WeaponHash weapon)
        {
            if (weapon == WeaponHash.Unarmed || ammo.ContainsKey(weapon)) current = weapon;
        }

        internal void RemoveAll()
        {
            ammo.Clear();
            components.Clear();
            current = WeaponHash.Unarmed;
        }

        public override string ToString() =>
            ammo.Count == 0 ? "none" : string.Join(", ", ammo.Select(a => $"{a.Key} ({a.Value})" + (a.Key == current ? " *" : "")));
    }

    public sealed class PedBoneCollection
    {
        private readonly Ped ped;
        internal PedBoneCollection(Ped ped) { this.ped = ped; }
        public PedBone this[Bone bone] => new PedBone(ped, bone);
    }

    public sealed class PedBone
    {
        private readonly Ped ped;
        private readonly Bone bone;
        internal PedBone(Ped ped, Bone bone) { this.ped = ped; this.bone = bone; }
        public Vector3 Position => Sim.BonePosition(ped, bone, Vector3.Zero);
    }

    public sealed class Blip : PoolObject
    {
        internal Vector3 position;
        internal Entity entity;
        internal float radius;
        internal bool announced;

        internal Blip() { }

        public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
        public BlipColor Color { get; set; }
        public int Alpha { get; set; } = 255;
        public float Scale { get; set; } = 1f;
        public string Name { get; set; } = "";
        public bool IsShortRange { get; set; }
        public bool ShowRoute { get; set; }
        public Vector3 Position => entity != null ? entity.Position : position;

        public override bool Exists() => Sim.Blips.TryGetValue(Handle, out Blip b) && b == this;
        public override void Delete() => Sim.Remove(this);
        public override string ToString() =>
            $"\"{Name}\" sprite {(int)Sprite} colour {(int)Color} at {Position}" + (radius > 0 ? $" radius {radius:0.#}" : "") + (entity != null ? $" on {entity}" : "");
    }

    public sealed class Camera : PoolObject
    {
        internal Camera() { }

        /// <summary>
        /// startActivated and rotationOrder are ignored in this stub.
        /// </summary>
        public static Camera Create(ScriptedCameraNameHash hash, Vector3 position, Vector3 rotation, float fieldOfView, bool startActivated = true, EulerRotationOrder rotationOrder = EulerRotationOrder.YXZ)
        {
            var cam = new Camera { Position = position, Rotation = rotation, FieldOfView = fieldOfView, Handle = Sim.NextHandle() };
            Sim.Cameras[cam.Handle] = cam;
            return cam;
        }

        public Vector3 Position { get; internal set; }
        public Vector3 Rotation { get; set; }
        public float FieldOfView { get; set; }
        public bool IsShaking { get; private set; }
        /// <summary>
        /// Only a flag is set; the shake type and amplitude are ignored.
        /// </summary>
        public void Shake(CameraShake shakeType, float amplitude) => IsShaking = true;

        /// <summary>
        /// Copies the entity's position plus the offset once, so the camera does not follow the
        /// entity afterwards as an attached game camera does.
        /// </summary>
        public void AttachTo(Entity entity, Vector3 offset) => Position = entity.Position + offset;

        public override bool Exists() => Sim.Cameras.TryGetValue(Handle, out Camera c) && c == this;
        public override void Delete() => Sim.Cameras.Remove(Handle);
    }

    public static class ScriptCameraDirector
    {
        public static void StartRendering() => Sim.State.ScriptCamsRendering = true;
        /// <summary>
        /// ease is ignored; rendering stops at once.
        /// </summary>
        public static void StopRendering(bool ease = false) => Sim.State.ScriptCamsRendering = false;
    }

    public static class GameplayCamera
    {
        public static float RelativeHeading { get; set; }
        public static float RelativePitch { get; set; }
        public static bool IsShaking => Sim.State.GameplayCamShaking;
        public static void StopShaking(bool stopImmediately = false) => Sim.State.GameplayCamShaking = false;
    }

    public static class World
    {
        public static Blip CreateBlip(Vector3 position) => Sim.AddBlip(position, null);

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) =>
            Sim.Add(new Ped { model = model, position = position, rotation = new Vector3(0f, 0f, heading) });

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading) =>
            Sim.Add(new Vehicle { model = model, position = position, rotation = new Vector3(0f, 0f, heading), health = 1000f });

        /// <summary>
        /// placeOnGround is ignored: the prop stays at the given height.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) =>
            Sim.Add(new Prop { model = model, position = position, dynamic = dynamic, health = 1000f });

        public static Prop CreatePropNoOffset(Model model, Vector3 position, Vector3 rotation, bool dynamic = false) =>
            Sim.Add(new Prop { model = model, position = position, rotation = rotation, dynamic = dynamic, health = 1000f });

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, System.Drawing.Color color) =>
            Sim.State.MarkersThisFrame[$"type {(int)type} at {pos}"] = $"colour {color.R},{color.G},{color.B} alpha {color.A}";
    }
}
