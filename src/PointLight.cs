using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Snakes	{
	/// <summary>
	/// struct used for storing information about point light
	/// </summary>
	public struct PointLight
	{
		public Vector3 color;
		public Vector3 position;
        
		/// <summary>
		/// time that the light will exist - light is erased after that time
		/// </summary>
		public float duration;
		public float range;
		/// <summary>
		/// current local power - remove light if equals zero
		/// </summary>
		public float power;


		float lifeTime;
		/// <summary>
		/// update power based on time
		/// </summary>
		public void update(float time)
		{
			numUpdates++;

			lifeTime += time;
			// Power falls linearly from 1 to 0 over duration, e.g. 0.25 at three quarters of it.
			float remains = System.Math.Max(0, 1.0f - lifeTime / duration);

			power = remains;

			// A one-frame light ignores the fade and keeps a fixed power.
			if (isOneFrame)
			{
				power = oneFrameValue;
			}
		}

		public bool	isOneFrame;
		public float oneFrameValue;
		int numUpdates;

		public bool MarkedForRemove {
			// One-frame lights go after their second update, others once their lifetime reaches
			// duration.
			get { return isOneFrame ? numUpdates >= 2 : lifeTime >= duration; }
			
		}
	}
}
