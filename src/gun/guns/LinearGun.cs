/*
 * Virtual gun that assumes the target keeps its last scanned heading and speed, and aims at where
 * it would be when the bullet arrives.
 */
using System;
using System.Drawing;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun.guns
{
    internal class LinearGun : VirtualGun
    {
        public LinearGun(RobotTracker tracker, PointF gunLocation, double bulletSpeed, double distanceToEnnemy) : base(tracker, gunLocation, bulletSpeed, distanceToEnnemy) { }

        public override double CalculateAimingAngle(long now)
        {
            // Flight time in whole ticks, truncated; a distance of 360 at bullet speed 18 gives
            // 20.
            int step = (int)(m_distanceToEnnemy / m_bulletSpeed);

            // Not exactly the position of the target but good enough, different bullets should solve this problem
            double x = m_tracker.LastPosition.Velocity * (step + (now - m_tracker.LastPosition.Time));

            // The target is moved x units along its last heading, with X by sine and Y by cosine.
            // With velocity 8, 20 flight ticks and a scan 2 ticks old, x is 8 × 22 = 176; a
            // negative velocity moves it backward.
            PointF point = m_tracker.LastPosition.Location;
            point.X += (float)(x * Math.Sin(m_tracker.LastPosition.Heading));
            point.Y += (float)(x * Math.Cos(m_tracker.LastPosition.Heading));

            Vector vecToTarget = new Vector(m_gunLocation, point);
            return vecToTarget.Angle();
        }
    }
}
