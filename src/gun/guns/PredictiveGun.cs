using System;
using System.Drawing;
using Robocode;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun.guns
{
    internal class PredictiveGun : VirtualGun
    {
        public PredictiveGun(RobotTracker tracker, PointF gunLocation, double bulletSpeed, double distanceToEnnemy) : base(tracker, gunLocation, bulletSpeed, distanceToEnnemy) { }

        public override double CalculateAimingAngle(long now)
        {
            // Acceleration needs the last two samples. With fewer, the method returns 0, an
            // absolute angle pointing to +Y.
            if (m_tracker.Tracking.Count < 2)
                return 0;

            RobotInfo prev = m_tracker.Tracking[m_tracker.Tracking.Count - 2];
            RobotInfo cur = m_tracker.Tracking[m_tracker.Tracking.Count - 1];

            PointF pointEnnemy = cur.Location;

            // Calculate the number of ticks to hit the ennemy
            int nbTicks = (int)(m_distanceToEnnemy / m_bulletSpeed + (now - cur.Time));

            double acceleration = (cur.Velocity - prev.Velocity) / (cur.Time - prev.Time);

            // Heading is held constant for the whole prediction.
            double sinH = Math.Sin(cur.Heading);
            double cosH = Math.Cos(cur.Heading);

            for (int i = 0; i < nbTicks; i++)
            {

                // Speed at step i grows from the last scanned speed by the measured per-tick
                // acceleration. It is clamped to ±8, the robot speed limit.
                double nextVelocity = cur.Velocity + acceleration * i;

                // Check for max speeds
                if (nextVelocity < -Rules.MAX_VELOCITY)
                    nextVelocity = -Rules.MAX_VELOCITY;
                else if (nextVelocity > Rules.MAX_VELOCITY)
                    nextVelocity = Rules.MAX_VELOCITY;

                pointEnnemy.X += (float)(nextVelocity * sinH);
                pointEnnemy.Y += (float)(nextVelocity * cosH);
            }

            Vector vecToTarget = new Vector(m_gunLocation, pointEnnemy);
            return vecToTarget.Angle();
        }

    }
}
