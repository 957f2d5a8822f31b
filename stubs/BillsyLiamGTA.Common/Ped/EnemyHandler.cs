// Replacement for the helper library's enemy handler: spawns guards, watches them each frame and alerts them.
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;

namespace BillsyLiamGTA.Common.SHVDN.Ped
{
    public class Enemy
    {
        internal Enemy(GTA.Ped ped, bool ignoresPlayerUntilAlarm)
        {
            Handle = ped;
            IgnoresPlayerUntilAlarm = ignoresPlayerUntilAlarm;
        }

        public GTA.Ped Handle { get; }

        /// <summary>A guard made with the Lucky flag does not react to the player until the casino is alerted.</summary>
        public bool IgnoresPlayerUntilAlarm { get; }
    }

    public class EnemyHandler : Script
    {
        private static readonly List<Enemy> Enemies = new List<Enemy>();

        public static bool IsAlerted { get; private set; }

        public EnemyHandler()
        {
            Enemies.Clear();
            IsAlerted = false;
            Tick += (s, e) => Process();
        }

        public static Enemy CreateEnemyPed(string model, Vector3 position, float heading, bool ignoresPlayerUntilAlarm) =>
            FromPed(World.CreatePed(model, position, heading), ignoresPlayerUntilAlarm);

        public static Enemy FromPed(GTA.Ped ped, bool ignoresPlayerUntilAlarm)
        {
            var enemy = new Enemy(ped, ignoresPlayerUntilAlarm);
            Enemies.Add(enemy);
            GTA.StandIn.Sim.Print("guard", $"{ped.Model} at {ped.Position}" + (ignoresPlayerUntilAlarm ? " (ignores the player until the alarm)" : ""));
            return enemy;
        }

        public static List<Enemy> ToList() => Enemies.ToList();

        public static void SetAlertedFlag(bool toggle) => IsAlerted = toggle;

        /// <summary>Deletes every guard the handler made or took over.</summary>
        public static void Dispose()
        {
            foreach (Enemy enemy in Enemies)
                if (enemy.Handle != null && enemy.Handle.Exists()) enemy.Handle.Delete();
            Enemies.Clear();
        }

        /// <summary>A living guard that sees the player (within its seeing range, in front of it) or has been hurt alerts the casino.</summary>
        public static bool Sees(GTA.Ped guard, GTA.Ped target)
        {
            Vector3 to = target.Position - guard.Position;
            if (to.Length() > guard.SeeingRange) return false;
            Vector3 facing = GTA.StandIn.Sim.Rotate(new Vector3(0f, 1f, 0f), guard.Heading);
            return to.Length() < 0.01f || (facing.X * to.X + facing.Y * to.Y) / to.Length() > 0f;
        }

        private static void Process()
        {
            if (IsAlerted) return;
            GTA.Ped player = Game.Player.Character;
            foreach (Enemy enemy in Enemies.Where(e => e.Handle != null && e.Handle.Exists() && e.Handle.IsAlive && !e.IgnoresPlayerUntilAlarm))
            {
                if (Sees(enemy.Handle, player) || Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_PED, enemy.Handle))
                {
                    IsAlerted = true;
                    GTA.StandIn.Sim.Print("guards", $"alerted by the guard at {enemy.Handle.Position}");
                    return;
                }
            }
        }
    }
}
