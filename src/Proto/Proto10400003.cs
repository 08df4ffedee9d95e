using ProtoBuf;

namespace Proto
{
    [ProtoContract]
    public class Proto10400003
    {
        /// <summary>
        /// Field number 1 is the wire tag; both sides must keep it.
        /// </summary>
        [ProtoMember(1)] public long goods_id;
    }
}
