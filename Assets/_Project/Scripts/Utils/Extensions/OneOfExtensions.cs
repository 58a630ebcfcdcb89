/*
 * Type-tests the IOneOf wrapper object itself against T, not its held value.
 */
using OneOf;

namespace Utils.Extensions
{
    public static class OneOfExtensions
    {
        public static bool Is<T>(this IOneOf oneOf) => oneOf is T;
    }
}
