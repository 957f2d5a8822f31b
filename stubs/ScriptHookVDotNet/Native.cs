// Stand-in for ScriptHookVDotNet's GTA.Native: calls go to the stand-in game's native table (Natives.cs).
using System;
using GTA.Math;
using GTA.StandIn;

namespace GTA.Native
{
    public sealed class InputArgument
    {
        /// <summary>
        /// Holds the boxed value itself, where ScriptHookVDotNet packs each argument into a native
        /// 64-bit word; the native table here reads it back by its type.
        /// </summary>
        internal readonly object Value;

        private InputArgument(object value) { Value = value; }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(uint value) => new InputArgument(unchecked((int)value));
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Enum value) => new InputArgument(Convert.ToInt32(value));
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static unsafe implicit operator InputArgument(void* value) => new InputArgument(new IntPtr(value));

        public override string ToString() => Value is float f ? f.ToString(System.Globalization.CultureInfo.InvariantCulture) : Value?.ToString() ?? "null";
    }

    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments) => Natives.Invoke(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Natives.Invoke(hash, arguments);
            if (typeof(T) == typeof(Blip))
                return (T)(object)(Sim.Blips.TryGetValue(Convert.ToInt32(result), out Blip blip) ? blip : null);
            if (typeof(T) == typeof(Vector3))
                return (T)(result ?? Vector3.Zero);
            return (T)Convert.ChangeType(result ?? default(T), typeof(T));
        }
    }
}
