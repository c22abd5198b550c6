using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ProtoBuf
{
	// **************************************************************
	// Event attributes for Method operations
	// ***************************************************************
	/// <summary>
	/// Raised before a Object is serialized. 
	/// </summary>
    [ImmutableObject(true), AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoBeforeSerializationAttribute : Attribute
    {
	}
}
