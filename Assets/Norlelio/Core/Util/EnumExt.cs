using System;
using System.Linq;

namespace Norlelio.Core.Util
{
    public static class EnumExt
    {
        /// <summary>Every value of the enum but the given ones.</summary>
        public static T[] AllExcept<T>(params T[] excluded) where T : struct, Enum
        {
            // Values come in Enum.GetValues order. With nothing excluded, every value is returned.
            return Enum.GetValues(typeof(T)).Cast<T>().Where(value => !excluded.Contains(value)).ToArray();
        }
    }

    public static class FloatExt
    {
        /// <summary>
        /// NaN never counts as zero. A value of 0.000009f does.
        /// </summary>
        public static bool IsZero(this float value) => Math.Abs(value) < 1e-5f;

        public static bool EqualsZero(this float value) => value.IsZero();
    }

    /// <summary>The kind of attack a chain continues with (TransitionsTableFactory asks CanChainNextAttack).</summary>
    public enum AttackType
    {
        Basic,
    }
}
