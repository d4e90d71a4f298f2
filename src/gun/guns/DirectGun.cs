/*
 * Virtual gun that aims at the target's last scanned position, ignoring its motion.
 */
using System.Drawing;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun.guns
{
    internal class DirectGun : VirtualGun
    {
        public DirectGun(RobotTracker tracker, PointF gunLocation, double bulletSpeed, double distanceToEnnemy) : base(tracker, gunLocation, bulletSpeed, distanceToEnnemy) { }

        public override double CalculateAimingAngle(long now)
        {
            // now is ignored; only the stored location matters.
            Vector vecToTarget = new Vector(m_gunLocation, m_tracker.LastPosition.Location);
            return vecToTarget.Angle();
        }
    }
}
