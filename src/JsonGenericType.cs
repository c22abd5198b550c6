/*
 * A kind and id pair in protobuf form, used for unlocks.
 */
using ProtoBuf;

[ProtoContract]
public class JsonGenericType
{
	[ProtoMember(1)]
	public string id;

	[ProtoMember(2)]
	public string kind;
}
