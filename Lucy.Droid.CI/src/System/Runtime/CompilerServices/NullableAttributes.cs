/*
 * Declares the nullable metadata attributes that the C# compiler recognizes by name, with
 * constructors that record nullability flag bytes for one annotated item or for a whole type or
 * method context.
 */
#nullable enable

namespace System.Runtime.CompilerServices
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableAttribute : Attribute
	{
		public NullableAttribute (byte value)
		{
			// A single byte is wrapped in a one-element array, so readers see the same shape as
			// from the array overload.
			NullableFlags = new byte[] { value };
		}

		public NullableAttribute (byte[] value)
		{
			// The caller's array is stored as given, not copied.
			NullableFlags = value;
		}
	}
	

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute (byte value)
		{
			Flag = value;
		}
	}

}
