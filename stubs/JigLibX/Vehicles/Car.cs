// Stand-in for JigLibX's Car, not the original: a chassis body and four wheels that neither turn,
// steer nor drive.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JigLibX.Vehicles
{
    public class Car
    {
        readonly Chassis chassis = new Chassis();
        readonly List<Wheel> wheels = new List<Wheel>();

        public Car(bool FWDrive, bool RWDrive, float maxSteerAngle, float steerRate,
            float wheelSideFriction, float wheelFwdFriction, float wheelTravel, float wheelRadius,
            float wheelZOffset, float wheelRestingFrac, float wheelDampingFrac, int wheelNumRays,
            float driveTorque, float gravity)
        {
        }

        public Chassis Chassis { get { return chassis; } }
        public List<Wheel> Wheels { get { return wheels; } }

        /// <summary>Puts a wheel under each bottom corner of the chassis.</summary>
        public void SetupDefaultWheels()
        {
            Vector3 min, max;
            chassis.GetDims(out min, out max);
            wheels.Clear();
            wheels.Add(new Wheel(new Vector3(max.X, min.Y, min.Z)));
            wheels.Add(new Wheel(new Vector3(max.X, min.Y, max.Z)));
            wheels.Add(new Wheel(new Vector3(min.X, min.Y, min.Z)));
            wheels.Add(new Wheel(new Vector3(min.X, min.Y, max.Z)));
        }
    }
}
