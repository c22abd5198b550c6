using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ProtoBuf
{
	/// <summary>
	/// Raised after a Object is deserialized. 
	/// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    [ImmutableObject(true)]
    public sealed class ProtoAfterDeserializationAttribute : Attribute
	{
	}
}
