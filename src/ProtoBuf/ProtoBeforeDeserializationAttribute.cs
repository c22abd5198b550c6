using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ProtoBuf
{
	/// <summary>
	/// Raised before a Object is deserialized. 
	/// </summary>
    [ImmutableObject(true)]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ProtoBeforeDeserializationAttribute : Attribute
	{
	}
}
