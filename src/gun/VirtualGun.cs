/*
 * Base for virtual guns. Each holds the target's tracker, firing point, bullet speed and the
 * distance fixed when a wave is created, and subclasses turn these into an aiming angle for a
 * given tick.
 */
using System.Drawing;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun
{
    internal abstract class VirtualGun
    {
        protected readonly RobotTracker m_tracker;
        protected readonly PointF m_gunLocation;
        protected readonly double m_bulletSpeed;
        protected readonly double m_distanceToEnnemy;

        /// <summary>
        /// now is the current tick, which subclasses use to account for time since the target's
        /// last scan.
        /// </summary>
        public abstract double CalculateAimingAngle(long now);

        public VirtualGun(RobotTracker tracker, PointF gunLocation, double bulletSpeed, double distanceToEnnemy)
        {
            m_tracker = tracker;
            m_gunLocation = gunLocation;
            m_bulletSpeed = bulletSpeed;
            m_distanceToEnnemy = distanceToEnnemy;
        }
    }
}
