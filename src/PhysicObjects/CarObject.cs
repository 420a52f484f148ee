/*
 * Wraps a JigLibX Car so that its chassis body and collision skin become the physics body and skin
 * of a PhysicObject. The constructor passes every driving and wheel parameter to Car. It then sets
 * the mass, which also computes box inertia from the chassis dimensions and sets up the wheels.
 * Draw renders the four wheel models using each wheel's physics state before drawing the chassis
 * model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using JigLibX;
using JigLibX.Collision;
using JigLibX.Physics;
using JigLibX.Math;
using JigLibX.Vehicles;


namespace Snakes.PhysicObjects
{
    class CarObject : PhysicObject
    {
        private Car car;
        private Model wheel;

        public CarObject(Game game, Model model, Model wheels, bool FWDrive, bool RWDrive, float maxSteerAngle, float steerRate, 
                                      float wheelSideFriction, float wheelFwdFriction, float wheelTravel, float wheelRadius, 
                                      float wheelZOffset, float wheelRestingFrac, float wheelDampingFrac, int wheelNumRays, 
                                      float driveTorque, float gravity)
            : base(game, model)
        {
            car = new Car(FWDrive, RWDrive, maxSteerAngle, steerRate,
                          wheelSideFriction, wheelFwdFriction, wheelTravel, wheelRadius, wheelZOffset,
                          wheelRestingFrac, wheelDampingFrac, wheelNumRays, driveTorque, gravity);

            // body and collision must be assigned from the chassis before SetCarMass, because that
            // method writes the mass through the body field.
            this.body = car.Chassis.Body;
            this.collision = car.Chassis.Skin;
            this.wheel = wheels;

            SetCarMass(100.0f);
        }

        private void DrawWheel(Wheel wh, bool rotated)
        {
            // The camera supplies the view and projection for the wheel effects.
            Camera cam = ((TheGame)Game).Camera;

            foreach (ModelMesh mesh in wheel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {

                    float steerAngle = wh.SteerAngle;
                    Matrix rotMatrix = Matrix.Identity;
                    // Rotated wheels are turned 180 degrees about Y so their model faces the other
                    // way.
                    if (rotated)
                        rotMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(180));

                    // Applied in order: optional flip, spin about Z by the wheel's axis angle,
                    // steering about Y, offset to the wheel position plus suspension displacement
                    // along the wheel's local up, then the chassis orientation and position. Both
                    // angles go through ToRadians, so they are in degrees.
                    effect.World =
                        rotMatrix *
                        Matrix.CreateRotationZ(MathHelper.ToRadians(-wh.AxisAngle)) *
                        Matrix.CreateRotationY(MathHelper.ToRadians(steerAngle)) *
                        Matrix.CreateTranslation(wh.Pos + wh.Displacement * wh.LocalAxisUp) *
                        car.Chassis.Body.Orientation *
                        Matrix.CreateTranslation(car.Chassis.Body.Position);

                    effect.View = cam.View;
                    effect.Projection = cam.Projection;

                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                }
                mesh.Draw();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Wheels 0 and 1 are drawn flipped and wheels 2 and 3 are not; this assumes the car
            // has at least four wheels.
            DrawWheel(car.Wheels[0], true);
            DrawWheel(car.Wheels[1], true);
            DrawWheel(car.Wheels[2], false);
            DrawWheel(car.Wheels[3], false);

            base.Draw(gameTime);
        }

        public Car Car 
        { 
            get 
            { 
                return car; 
            } 
        }

        /// <summary>
        /// Sets the mass and gives the chassis a solid-box inertia tensor, using the standard
        /// formula I = m/12 times the sum of the squares of the other two sides.
        /// </summary>
        private void SetCarMass(float mass)
        {
            body.Mass = mass;

            Vector3 m_BMin, m_BMax;
            this.car.Chassis.GetDims(out m_BMin, out m_BMax);

            Vector3 m_BoxSize = m_BMax - m_BMin;

            // For a 2 by 1 by 4 box with mass 100, ix = 100/12 times (1 + 16), which is about
            // 141.7.
            float ix = (1.0f / 12.0f) * mass * (m_BoxSize.Y * m_BoxSize.Y + m_BoxSize.Z * m_BoxSize.Z);
            float iy = (1.0f / 12.0f) * mass * (m_BoxSize.X * m_BoxSize.X + m_BoxSize.Z * m_BoxSize.Z);
            float iz = (1.0f / 12.0f) * mass * (m_BoxSize.X * m_BoxSize.X + m_BoxSize.Y * m_BoxSize.Y);

            Matrix bodyInertia = Matrix.Identity;
            bodyInertia.M11 = ix;
            bodyInertia.M22 = iy;
            bodyInertia.M33 = iz;

            this.car.Chassis.Body.BodyInertia = bodyInertia;
            // The default wheels are set up only after mass and inertia are in place.
            this.car.SetupDefaultWheels();
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }
    }
}
