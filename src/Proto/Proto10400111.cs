using ProtoBuf;

namespace Proto
{
    [ProtoContract]
    public class Proto10400111
    {
        /// <summary>
        /// Field numbers are the wire tags; renumbering breaks messages from the other side.
        /// </summary>
        [ProtoMember(1)] public int scene_id;
        [ProtoMember(2)] public int pixel_x;
        [ProtoMember(3)] public int pixel_y;
        [ProtoMember(4)] public int pixel_z;
        [ProtoMember(5)] public int client_type;
    }
}
