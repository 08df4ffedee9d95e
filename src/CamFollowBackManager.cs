using UnityEngine;

/// <summary>Moves the camera root camRoot (camRoot2 sits at its local zero) with the local player while it walks.</summary>
public class CamFollowBackManager
{
	private static CamFollowBackManager _instance;
	public static CamFollowBackManager getInstance()
	{
		if (_instance == null) _instance = new CamFollowBackManager();
		return _instance;
	}

	private bool _moving;

	public void checkStartMove(bool moving)
	{
		_moving = moving;
	}

	public void onCheckStartCamMove()
	{
		ThingPlayer p = ThingUtil.instance.getThingById(GlobalVar.roleId);
		GameObject cam = GameObject.Find("camRoot");
		if (_moving && p != null && cam != null)
		{
			cam.transform.position = p.currentShowPoint;
		}
	}
}
