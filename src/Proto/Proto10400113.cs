using ProtoBuf;

namespace Proto
{
    /// <summary>
    /// Numbers 1 to 5 are wire tags; renumbering breaks decoding of existing messages.
    /// </summary>
    [ProtoContract]
    public class Proto10400113
    {
        [ProtoMember(1)] public int action_type;
        [ProtoMember(2)] public int pixel_x;
        [ProtoMember(3)] public int pixel_y;
        [ProtoMember(4)] public int pixel_z;
        [ProtoMember(5)] public int cell_index;
    }
}
