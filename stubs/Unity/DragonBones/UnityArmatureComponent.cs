// Stand-in for DragonBones (UnityArmatureComponent and its animation): nothing is drawn, so playing an animation does nothing.
using UnityEngine;

namespace DragonBones
{
	public class Animation
	{
		public float timeScale = 1f;

		public void Play(string animationName)
		{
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
