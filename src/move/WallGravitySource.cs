/*
 * Wall repulsor. It keeps the base inverse-square falloff but measures only one axis, so the push
 * depends on the distance to the wall's line and points straight away from it.
 */
using System.Drawing;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.move
{
    /// <summary>
    /// Simple class that represent the gravity force of a wall
    /// </summary>
    class WallGravitySource : GravitySource
    {
        /// <summary>
        /// Selects which axis GetForceDirection keeps.
        /// </summary>
        WallGravitySourceDirection m_forceDirection;

        public WallGravitySource(PointF wallCenter, WallGravitySourceDirection direction, float fForce) : base(wallCenter, fForce)
        {
            m_forceDirection = direction;
        }

        protected override Vector GetForceDirection(PointF target)
        {
            switch (m_forceDirection)
            {
                case WallGravitySourceDirection.Vertical:
                    // Vertical keeps only the Y offset, so the push is along Y; at 40 units from
                    // the wall with force 20 it is 20 / 1600 = 0.0125.
                    return new Vector(0, target.Y - Location.Y);

                case WallGravitySourceDirection.Horizontal:
                    // Horizontal keeps only the X offset, so the push is along X.
                    return new Vector(target.X - Location.X, 0);
            }
            // Any other enum value throws.
            throw new System.ArgumentException("invalid value");
        }
    }
}
