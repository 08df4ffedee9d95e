using System.Collections.Generic;

/// <summary>The local player's data.</summary>
public class RoleData : UsData
{
    public string name;
    public int sex;
    public int scene_id;
    public int angry;
    public List<long> clearWalls = new List<long>(); // map walls this player has opened

    public bool isWallClear(long wallRoleId)
    {
        return clearWalls.Contains(wallRoleId);
    }

    public void readFromServer(Proto.Proto80400101 d)
    {
        roleId = d.role_id;
        name = d.name;
        lvl = d.level;
        sex = d.sex;
        scene_id = d.scene_id;
        hp = d.blood;
        maxHp = d.max_blood;
        spd = d.speed;
        // The message carries no kind, so every role read here is marked PLAYER; angry and
        // clearWalls are left untouched.
        kind = AnKind.PLAYER;
    }
}
