/// <summary>
/// A marker interface with no members, implemented by config data classes.
/// </summary>
public interface IConfigDataBase
{
}
