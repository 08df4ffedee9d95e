namespace MyGame
{
	/// <summary>Sorting data of the scene's things (nothing kept in it yet).</summary>
	public class ThingSortData
	{
		public void dispose()
		{
		}
	}
}
