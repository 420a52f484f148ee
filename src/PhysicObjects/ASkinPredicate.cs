/*
 * Collision predicate whose ConsiderSkin returns false for any skin owned by a Character body and
 * true for every other skin, so queries using it pass over character capsules.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using JigLibX.Collision;
using JigLibX.Physics;
using JigLibX.Geometry;

namespace Snakes.PhysicObjects
{
    class ASkinPredicate : CollisionSkinPredicate1
    {
        #region Overridden methods

        public override bool ConsiderSkin(CollisionSkin skin0)
        {
            return !(skin0.Owner is Character);
        }

        #endregion
    }
}
