using System;
using System.Drawing;
using Robocode;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun.guns
{
    internal class RandomGun : VirtualGun
    {
        // One generator for all waves: generators made in the same clock tick share a seed.
        static Random s_random = new Random();

        public RandomGun(RobotTracker tracker, PointF gunLocation, double bulletSpeed, double distanceToEnnemy) : base(tracker, gunLocation, bulletSpeed, distanceToEnnemy) { }

        public override double CalculateAimingAngle(long now)
        {
            // value in the range [-1; 1]
            // NextDouble lies in [0, 1), so val lies in [-1, 1).
            double val = (s_random.NextDouble() - 0.5) * 2;

            // Maximum escape angle
            double angle = Math.Asin(Rules.MAX_VELOCITY / m_bulletSpeed);
            Vector vecToTarget = new Vector(m_gunLocation, m_tracker.LastPosition.Location);
            return vecToTarget.Angle() + val * angle;
        }
    }
}
