using ProtoBuf;

namespace Proto
{
    /// <summary>
    /// RoleData.readFromServer copies these fields, with blood and max_blood becoming hp and maxHp.
    /// </summary>
    [ProtoContract]
    public class Proto80400101
    {
        [ProtoMember(1)] public long role_id;
        [ProtoMember(2)] public string name;
        [ProtoMember(3)] public int level;
        [ProtoMember(4)] public int sex;
        [ProtoMember(5)] public int scene_id;
        [ProtoMember(6)] public int blood;
        [ProtoMember(7)] public int max_blood;
        [ProtoMember(8)] public int speed;
    }
}
