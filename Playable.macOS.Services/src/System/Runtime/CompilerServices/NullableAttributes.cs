#pragma warning disable CA1050 // Declare types in namespaces
using System;
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
	internal sealed class NullableAttribute : Attribute
	{
		/// <summary>
		/// One byte per annotated position, in the order the constructor receives them.
		/// </summary>
		public readonly byte[] NullableFlags;

		/// <summary>
		/// The single-byte form is stored as a one-element array so readers see the same shape
		/// either way.
		/// </summary>
		public NullableAttribute(byte s)
		{
			NullableFlags = new byte[] { s };
		}

		public NullableAttribute(byte[] s)
		{
			NullableFlags = s;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	internal sealed class NullableContextAttribute : Attribute
	{
		/// <summary>
		/// Default nullability applied to members of the annotated type or method.
		/// </summary>
		public readonly byte Flag;

		public NullableContextAttribute(byte s)
		{
			Flag = s;
		}
	}
}

namespace Microsoft.CodeAnalysis
{
	/// <summary>Use by C# compiler for handling addition of missing language features. Do not use or modify this attribute.</summary>
	internal sealed class EmbeddedAttribute : Attribute
	{
	}
}
