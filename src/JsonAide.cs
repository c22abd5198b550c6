/*
 * Serializes an aide through protobuf; its member numbers fix the wire format.
 */
using ProtoBuf;

[ProtoContract]
public class JsonAide
{
	[ProtoMember(1)]
	public string id;

	[ProtoMember(2)]
	public int level;

	[ProtoMember(3)]
	public string[] medals;

	[ProtoMember(4)]
	public string[] next_medals;
}
