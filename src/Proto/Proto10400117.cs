using ProtoBuf;

namespace Proto
{
    /// <summary>
    /// ProtoMember numbers are wire tags; changing one breaks messages already exchanged with the
    /// server.
    /// </summary>
    [ProtoContract]
    public class Proto10400117
    {
        [ProtoMember(1)] public long target_id;
        [ProtoMember(2)] public int pixel_x;
        [ProtoMember(3)] public int pixel_y;
        [ProtoMember(4)] public int pixel_z;
        [ProtoMember(5)] public long attack_id;
        [ProtoMember(6)] public int skill_id;
        [ProtoMember(7)] public int dart_type;
        [ProtoMember(8)] public int index;
    }
}
