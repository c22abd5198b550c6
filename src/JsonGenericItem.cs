/*
 * An item of a kind with a count and an extra arg, in protobuf form.
 */
using ProtoBuf;

[ProtoContract]
public class JsonGenericItem
{
	[ProtoMember(1)]
	public string id;

	[ProtoMember(2)]
	public string kind;

	[ProtoMember(3)]
	public int count;

	[ProtoMember(4)]
	public string arg;
}
