/// <summary>
/// Four floats, each defaulting to 1, used as an effect's position, rotation or scale.
/// </summary>
public class VecData
{
	public float sx = 1f;
	public float sy = 1f;
	public float sz = 1f;
	public float sw = 1f;

	public VecData (float sx, float sy, float sz, float sw = 1)
	{
		this.sx = sx;
		this.sy = sy;
		this.sz = sz;
		this.sw = sw;
	}
}
