/*
 * Declares the two nullable-annotation attributes as internal types. NullableAttribute holds one
 * byte per annotated type position, and NullableContextAttribute holds a single default flag for a
 * whole scope.
 */
#pragma warning disable CS1591, CS0108, CS0419, CS1574, CS1587

namespace System.Runtime.CompilerServices
{

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.GenericParameter | System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : System.Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single value in a one-element array so NullableFlags is always read as an
        /// array.
        /// </summary>
        public NullableAttribute(byte value)
        {
            NullableFlags = new byte[] { value };
        }

        public NullableAttribute(byte[] value)
        {
            // The given array reference is stored as is, so a null argument leaves NullableFlags
            // null.
            NullableFlags = value;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Delegate | System.AttributeTargets.Interface | System.AttributeTargets.Method | System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : System.Attribute
    {
        /// <summary>
        /// Default nullability for members inside the annotated type or method, unless a
        /// NullableAttribute overrides it.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte value)
        {
            Flag = value;
        }
    }

}
