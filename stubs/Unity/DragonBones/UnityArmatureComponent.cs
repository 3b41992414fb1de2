// Stand-in for DragonBones (UnityArmatureComponent and its animation): keeps which animation plays and at what speed.
using UnityEngine;

namespace DragonBones
{
	public class Animation
	{
		public float timeScale = 1f;
		public string lastAnimationName;
		public bool isPlaying;

		public void Play(string animationName)
		{
			lastAnimationName = animationName;
			isPlaying = true;
		}
	}

	public class UnityArmatureComponent : MonoBehaviour
	{
		Animation m_animation;

		public Animation animation
		{
			get
			{
				if (m_animation == null) m_animation = new Animation();
				return m_animation;
			}
		}
	}
}
