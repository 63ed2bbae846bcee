#nullable enable

namespace System.Runtime.CompilerServices
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableAttribute : Attribute
	{
		public NullableAttribute (byte e)
		{
			NullableFlags = new byte[] { e };
		}

		public NullableAttribute (byte[] e)
		{
			NullableFlags = e;
		}
	}
	

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute (byte e)
		{
			Flag = e;
		}
	}

}
