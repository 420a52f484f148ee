using Microsoft.Xna.Framework;

namespace Snakes
{
    /// <summary>
    /// Copy of the game's camera for drawing outside the level: the debug drawer and the physics
    /// objects read View and Projection from here.
    /// </summary>
    public class Camera
    {
        public Camera(Game game)
        {
        }

        public Vector3 Position { get; set; }

        public Matrix View { get; private set; }

        public Matrix Projection { get; private set; }

        /// <summary>
        /// Takes the view and projection the level was drawn with.
        /// </summary>
        public void copyCamera(DrawParameters drawParameters)
        {
            View = drawParameters.viewMatrix;
            Projection = drawParameters.projectionMatrix;
        }
    }
}
