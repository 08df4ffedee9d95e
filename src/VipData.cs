namespace MyGame
{
	/// <summary>The local player's VIP data (nothing read from it yet).</summary>
	public class VipData
	{
	}
}
