/// <summary>A player's state bits (PlayerState / State values).</summary>
public class PlayerStateVo
{
    private int bits;

    public void setState(int st, bool on = true)
    {
        bits = on ? bits | (1 << st) : bits & ~(1 << st);
    }

    public bool getState(int st)
    {
        return (bits & (1 << st)) != 0;
    }
}
