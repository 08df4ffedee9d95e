using System.Collections.Generic;

/// <summary>The data of a moving thing: life, speed and buff limits.</summary>
public class AnimalData : ThingData
{
    public int hp;
    public int maxHp;
    public int kongjuState;
    public List<int> buffLimits = new List<int>(); // BuffDoType values a buff forbids now

    public float actSpeed
    {
        get { return spd; }
    }

    public bool getBuffCanDo(int buffType)
    {
        return !buffLimits.Contains(buffType);
    }
}
