/*
 * Builds a physics object around a Character body. A capsule of radius 1 and length 1 forms its
 * collision skin and the mass is set to 1. The body is then moved so its centre of mass sits at
 * the given position, while the skin is shifted back by the same offset. Zero inverse inertia
 * keeps the body from rotating, and freezing is turned off before the body is enabled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Geometry;
using JigLibX.Collision;
using JigLibX.Physics;
using JigLibX.Math;

namespace Snakes.PhysicObjects
{
    class CharacterObject : PhysicObject
    {
        public Character CharacterBody { get; set; }

        public CharacterObject( Game game, Vector3 position )
            : base( game, null )
        {            
            body = new Character();
            collision = new CollisionSkin( body );

            //capsule:
            Capsule capsulePrimitive = new Capsule( Vector3.Zero, Matrix.CreateRotationX( MathHelper.PiOver2 ), 1.0f, 1.0f );

            collision.AddPrimitive( capsulePrimitive, (int)MaterialTable.MaterialID.NotBouncyNormal );
            body.CollisionSkin = collision;

            Vector3 com = SetMass( 1.0f );

            body.MoveTo( position + com, Matrix.Identity );
            collision.ApplyLocalTransform( new Transform( -com, Matrix.Identity ) );

            body.SetBodyInvInertia( 0, 0, 0 );

            CharacterBody = body as Character;

            body.AllowFreezing = false;

            body.EnableBody();
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }

        
    }
}
