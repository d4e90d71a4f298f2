/*
 * Point source of an inverse-square push. GetForce returns a vector pointing from the source
 * toward the given point, with a length equal to Force divided by the squared distance, and
 * subclasses can change the direction vector. Sources can carry an expiration tick; the default of
 * long.MaxValue means they never expire in practice.
 */
using System.Drawing;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.move
{
    class GravitySource
    {
        public GravitySource(PointF location, float fForce, long expirationTime = long.MaxValue)
        {
            Location = location;
            Force = fForce;
            ExpirationTime = expirationTime;
        }

        public GravitySource(float x, float y, float fForce, long expirationTime = long.MaxValue)
        {
            Location = new PointF(x, y);
            Force = fForce;
            ExpirationTime = expirationTime;
        }

        public PointF Location { get; private set; }
        public float Force { get; private set; }
        public long ExpirationTime { get; private set; }

        /// <summary>
        /// A source counts as expired from its expiration tick itself onward.
        /// </summary>
        public bool HasExpired(long time)
        {
            return ExpirationTime <= time;
        }

        public Vector GetForce(PointF target)
        {
            // Compute the direction vector ...
            Vector vector = GetForceDirection(target);

            // The squared length is taken before the vector is normalized. Because the direction
            // points away from the source, a positive Force repels: Force 50 at distance 10 gives
            // 50 / 100 = 0.5, and at distance 5 it gives 2.
            float fSquaredLength = vector.SquaredLength();
            vector.Normalize();

            return vector * (Force / fSquaredLength);
        }

        /// <summary>
        /// The default direction is the full offset from source to target; overriding it changes
        /// both the direction and the distance used for the falloff.
        /// </summary>
        protected virtual Vector GetForceDirection(PointF target)
        {
            // Compute the direction vector ...
            return new Vector(target.X - Location.X, target.Y - Location.Y);
        }
    }
}
