using System.Drawing;
using System.Linq;
using RalvaTo.tracker;
using RalvaTo.utils;
using System.Collections.Generic;
using RalvaTo.gun.guns;

namespace RalvaTo.gun
{
    /// <summary>
    /// Represents a bullet associated to the gun type which has shoot it
    /// </summary>
    struct WaveBullet
    {
        public WaveBullet(GunId gun, double angle)
        {
            Gun = gun;
            Angle = angle;
        }

        public GunId Gun;
        public double Angle;
    }

    /// <summary>
    /// A circle grows from the firing point at bullet speed. Once its radius passes the target, the
    /// gun whose recorded angle is nearest the target's bearing is credited.
    /// </summary>
    class Wave
    {
        PointF m_gunPosition;
        double m_bulletSpeed;
        double m_waveDistance;
        RobotTracker m_tracker;
        long m_startTime;
        List<WaveBullet> m_bullets;

        public Wave(PointF gunPosition, RobotTracker tracker, double bulletPower,long time)
        {
            m_gunPosition = gunPosition;
            m_waveDistance = 0;
            m_bulletSpeed = Utils.GetBulletSpeed(bulletPower);
            m_tracker = tracker;
            m_startTime = time;

            Vector vecToTarget = new Vector(gunPosition, tracker.LastPosition.Location);
            // Distance at creation, used by every gun to estimate flight time.
            double distance = vecToTarget.Length();

            // First gun is direct, it have the ennemy location at the instant of the aiming.
            // The second gun is random and unpredictable
            // The third one us predictive, usefull when turning arround us, but can be easily fooled
            // by random movements
            // The fourth is linear and assume a linear direction
            m_bullets = new List<WaveBullet>  {
                new WaveBullet(GunId.Direct,    new DirectGun(m_tracker, m_gunPosition, m_bulletSpeed, distance).CalculateAimingAngle(time)),
                new WaveBullet(GunId.Random,    new RandomGun(m_tracker, m_gunPosition, m_bulletSpeed, distance).CalculateAimingAngle(time)),
                new WaveBullet(GunId.Predictive,new PredictiveGun(m_tracker, m_gunPosition, m_bulletSpeed, distance).CalculateAimingAngle(time)),
                new WaveBullet(GunId.LinearGun, new LinearGun(m_tracker, m_gunPosition, m_bulletSpeed, distance).CalculateAimingAngle(time))
            };
        }

        /// <summary>
        /// Returns the name of the target
        /// </summary>
        public string Name { get { return m_tracker.Name; } }

        /// <summary>
        /// Compute the aiming angle for a specific gun.
        /// </summary>
        /// <param name="id">Gun from which we need the agle</param>
        /// <returns>Aiming angle for the gun</returns>
        public double GetAimingAngle(GunId id)
        {
            // An id with no entry, such as GunId.None, yields the default angle 0.
            return m_bullets.Where(x => x.Gun == id).Select(x => x.Angle).FirstOrDefault();
        }

        /// <summary>
        /// Update the current wave status and check if it have hit the target.
        /// If it hit the target the gun responsible is returned.
        /// </summary>
        /// <param name="time">Current gametime</param>
        /// <returns>Guns which have hit the target</returns>
        public GunId Update(long time)
        {
            // Radius equals bullet speed times ticks elapsed since creation.
            m_waveDistance = m_bulletSpeed * (time - m_startTime);

            // Uses the target's latest tracked position, so scans taken after creation move the
            // point being checked.
            Vector vecToTarget = new Vector(m_gunPosition, m_tracker.LastPosition.Location);

            // Check of the wave reach the target
            if (m_waveDistance > vecToTarget.Length())
            {
                double realAim = vecToTarget.Angle();
                GunId usedGun = GunId.None;

                // Find the gun that hit the target
                double minAim = double.MaxValue;
                foreach (var bullet in m_bullets)
                {
                    double dist = System.Math.Abs(Robocode.Util.Utils.NormalRelativeAngle(realAim - bullet.Angle));
                    // Strict comparison keeps the earlier gun in the list when two distances tie.
                    if (dist < minAim)
                    {
                        usedGun = bullet.Gun;
                        minAim = dist;
                    }
                }
                return usedGun;
            }
            return GunId.None;
        }

        /// <summary>
        /// Return the initial position of the wave.
        /// </summary>
        public PointF GunPosition { get { return m_gunPosition; } }

        /// <summary>
        /// Returns the current "radius" of the wave
        /// </summary>
        public double Distance { get { return m_waveDistance; } }
    }
}
