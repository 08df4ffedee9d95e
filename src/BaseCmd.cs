/// <summary>
/// A message that is only a command id, with an empty body.
/// </summary>
public class BaseCmd
{
    public int cmdId;

    public BaseCmd(int cmdId)
    {
        this.cmdId = cmdId;
    }
}
