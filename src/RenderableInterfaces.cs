using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snakes
{
    /// <summary>
    /// Parameters which are changed during drawing.
    /// </summary>
    public struct DrawParameters
    {
        /// <summary>
        /// Used for rendering depth.
        /// </summary>
        public CullMode cullMode;
        /// <summary>
        /// Used for rendering depth.
        /// </summary>
        public CompareFunction depthTestFunction;

        /// <summary>
        /// Modifies texture position to simulate camera movement.
        /// </summary>
        /// <value>The camera movement vector.</value>
        public Vector2 cameraMovementVector;

        /// <summary>
        /// Enables or disables lightning.
        /// </summary>
        /// <value><c>true</c> if [lightning enabled]; otherwise, <c>false</c>.</value>
        public bool lightningEnabled;

        /// <summary>
        /// 3D rendering projection matrix.
        /// </summary>
        /// <value>The projection matrix.</value>
        public Matrix projectionMatrix;
        /// <summary>
        /// 3D rendering view matrix.
        /// </summary>
        /// <value>The view matrix.</value>
        public Matrix viewMatrix;
        /// <summary>
        /// Projection matrix which is used for rendering shadow map.
        /// </summary>
        /// <value>The light projection matrix.</value>
        public Matrix lightProjectionMatrix;
        /// <summary>
        /// View matrix which is used for rendering shadow map.
        /// </summary>
        /// <value>The light view matrix.</value>
        public Matrix lightViewMatrix;

        /// <summary>
        /// True, if shadow map is being rendered.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is rendering shadow map; otherwise, <c>false</c>.
        /// </value>
        public bool isRenderingShadowMap;

        /// <summary>
        /// Current ambient.
        /// </summary>
        /// <value>The color of the ambient.</value>
        public Vector3 ambientColor;
        /// <summary>
        /// Current diffuse.
        /// </summary>
        /// <value>The color of the diffuse.</value>
        public Vector3 diffuseColor;
        /// <summary>
        /// Current specular.
        /// </summary>
        /// <value>The color of the specular.</value>
        public Vector3 specularColor;
        /// <summary>
        /// Current light's direction.
        /// </summary>
        /// <value>The light direction.</value>
        public Vector3 lightDirection;

        /// <summary>
        /// Current game's game time.
        /// </summary>
        /// <value>The game time.</value>
        public GameTime gameTime;

        /// <summary>
        /// Current shadow map. 
        /// </summary>
        /// <value>The shadow map.</value>
        public Texture2D shadowMap;

        /// <summary>
        /// Current transparency mode.
        /// </summary>
        /// <value>The transparency mode.</value>
        public TransparencyMode transparencyMode;
        /// <summary>
        /// Current transparency alpha
        /// </summary>
        /// <value>The alpha.</value>
        public float alpha;

        /// <summary>
        /// Current player.
        /// </summary>
        /// <value>The index of the current player.</value>
        public int currentPlayer;

        /// <summary>
        /// Specifies the transparency mode which is used in rendering process.
        /// </summary>
        public enum TransparencyMode
        {
            /// <summary>
            /// No transparency effects.
            /// </summary>
            Solid,
            /// <summary>
            /// All transparency effects.
            /// </summary>
            Blend,
            /// <summary>
            /// Animation transparency effect.
            /// </summary>
            Additive
        } 
    }

    /// <summary>
    /// Weapon handler is the only one class which can spawn, handle and delete weapons.
    /// </summary>
    public interface IWeaponHandler
    {
        /// <summary>
        /// Gets the rotation.
        /// </summary>
        /// <value>The rotation.</value>
        float Rotation { get; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        Vector2 Position { get; }

        /// <summary>
        /// Gets the current weapon handle position.
        /// </summary>
        /// <value>The current weapon handle position.</value>
        Vector3 CurrentWeaponHandlePosition { get; }

        /// <summary>
        /// Gets the current weapon.
        /// </summary>
        /// <returns>Current weapon.</returns>
        Weapon getCurrentWeapon();

        /// <summary>
        /// Gets the shoot direction.
        /// </summary>
        /// <param name="isAffectedByAccuracy">if set to <c>true</c> accuracy has been calculating in.</param>
        /// <returns>Shoot direction.</returns>
        Vector2 getShootDirection(bool isAffectedByAccuracy);

        /// <summary>
        /// Gets the shoot direction.
        /// </summary>
        /// <returns>Shoot direction.</returns>
        Vector2 getShootDirection();

        /// <summary>
        /// Gets the speed of the reloading.
        /// </summary>
        /// <value>The speed of the reloading.</value>
        float ReloadingSpeed { get; }

        /// <summary>
        /// Gets the movement vector.
        /// </summary>
        /// <value>The movement vector.</value>
        Vector2 MovementVector { get; }

        /// <summary>
        /// Shoot's angle.
        /// </summary>
        /// <returns>Shoot angle.</returns>
        float getShootAngle();
    }
}
