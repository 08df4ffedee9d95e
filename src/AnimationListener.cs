using UnityEngine;

namespace com.game.module.Avatar
{
	/// <summary>
	/// Sits on a class's action node. The engine plays no animation, so the intro clip is taken to last
	/// `length` seconds: it starts when the animator's "action" turns 1 (or the node runs again after being
	/// hidden), and onExitAnimation runs at each end of the clip while "action" stays 1.
	/// </summary>
	public class AnimationListener : MonoBehaviour
	{
		public System.Action onExitAnimation;
		public float length = 2f;
		float endTime;
		int lastFrame;

		void Update()
		{
			bool playing = GetComponent<Animator>().GetInteger("action") == 1;
			if (!playing || Time.frameCount > lastFrame + 1) endTime = Time.time + length;
			lastFrame = Time.frameCount;
			if (playing && Time.time >= endTime)
			{
				endTime = Time.time + length;
				if (onExitAnimation != null) onExitAnimation();
			}
		}
	}
}
