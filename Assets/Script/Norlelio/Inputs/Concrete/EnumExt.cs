using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class EnumExt
{
    /// <summary>The enum types of the named assembly that carry TAttribute.</summary>
    public static IEnumerable<Type> AllEnumsWithAttribute<TAttribute>(string assemblyName) where TAttribute : Attribute
    {
        // Assembly.Load throws when the assembly cannot be found. An attribute inherited from a
        // base type does not count.
        return Assembly.Load(new AssemblyName(assemblyName)).GetTypes()
            .Where(t => t.IsEnum && t.IsDefined(typeof(TAttribute), false));
    }

    /// <summary>Every value of T except the given ones.</summary>
    public static T[] AllExcept<T>(params T[] excluded) where T : struct, Enum
    {
        // With no exclusions, every value is returned in value order. Duplicate exclusions are
        // harmless.
        return Enum.GetValues(typeof(T)).Cast<T>().Where(v => !excluded.Contains(v)).ToArray();
    }
}
