/*
 * Reads and writes UserInfo as an object id followed by the nick string, and WriteUserInfo emits
 * the fields in the same order both readers consume them.
 */
using TorriRex.Model;
using Common.Nexus;

namespace TorriRex.Common.Net.RPC {
public sealed class InformerEventsIo
{
    
 public InformerEventsIo() 
 {
 }

public static UserInfo ReadUserInfo(ByteReader data)
{
	return new UserInfo() {
	Id = ObjectIdUtils.ReadObjectId(data),
	Nick = data.ReadString(),

	};

}
public static void ReadUserInfo(ByteReader data, UserInfo result)
{
	result.Id = ObjectIdUtils.ReadObjectId(data);
	result.Nick = data.ReadString();

}

public static void WriteUserInfo(ByteWriter data, UserInfo value)
{
	ObjectIdUtils.WriteObjectId(data, value.Id);
	data.WriteString(value.Nick);
}


}
}
