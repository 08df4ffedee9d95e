/// <summary>The data of a monster or NPC; px/py/pz is where it appears (pixel units).</summary>
public class MonsterData : AnimalData
{
    public int objId; // config id
    public float px, py, pz;
    public bool canNotBeCollected;

    public MonsterData(long id, int objId)
    {
        roleId = id;
        this.objId = objId;
    }
}
