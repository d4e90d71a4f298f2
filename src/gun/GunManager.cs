/*
 * Aims and fires at one enemy using virtual guns. Each Execute first fires if the gun is near the
 * angle stored on the last call, then advances every open wave. A wave that has passed its robot
 * credits the virtual gun whose angle was closest to where that robot was, and is removed. The
 * method then ranks tracked robots with AngleTargetStrategy and picks bullet power from the
 * distance to the best one. It opens a new wave per tracked robot and turns the gun to the angle
 * of the virtual gun with the most credited hits against the chosen target. The stored angle and
 * power are used for firing on the next call and by the radar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Robocode;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun
{
    /// <summary>
    /// Holds one gun's hit count against one target and also serves as its own comparer, ordering
    /// entries by descending HitCount so that index 0 after sorting is the most successful gun.
    /// </summary>
    class GunStatsComparer : IComparer<GunStatsComparer>
    {
        public GunId Gun;
        public int HitCount;

        public int Compare(GunStatsComparer stats1, GunStatsComparer stats2)
        {
            if (stats1.HitCount > stats2.HitCount)
                return -1;
            else if (stats1.HitCount < stats2.HitCount)
                return 1;
            else
                return 0;
        }
    }

    class GunManager
    {
        const double AngleEpsilon = 0.002 * Math.PI;

        AdvancedRobot m_robot;
        RobotTrackerManager m_tracker;
        /// <summary>
        /// Absolute angle the gun was last told to reach; read by the fire check on the next
        /// Execute and by the radar sweep.
        /// </summary>
        double m_gunTargetAngle;
        /// <summary>
        /// Power chosen on the previous Execute; it starts at 0.7 until a target is selected.
        /// </summary>
        double m_bulletPower;
        long m_lastShoot;
        /// <summary>
        /// Open virtual waves, one per tracked robot per tick, each kept until it passes its robot.
        /// </summary>
        List<Wave> m_waves;
        /// <summary>
        /// Per target name, the hit counts of each virtual gun that has scored against that robot.
        /// </summary>
        Dictionary<string, List<GunStatsComparer>> m_stats;


        public GunManager(AdvancedRobot robot, RobotTrackerManager tracker)
        {
            m_robot = robot;
            m_tracker = tracker;
            m_bulletPower = 0.7;
            m_gunTargetAngle = m_robot.GunHeadingRadians;
            m_lastShoot = 0;

            m_waves = new List<Wave>();
            m_stats = new Dictionary<string, List<GunStatsComparer>>();
        }

        public void Execute(long time)
        {
            // With no tracked robots there is nothing to aim at; this check also keeps targets[0]
            // below from being read on an empty list.
            if (m_tracker.TrackingInfo.Count == 0)
                return;

            // Fire ?
            double maxAngleDistance = Math.Asin(Rules.MAX_VELOCITY / Utils.GetBulletSpeed(m_bulletPower));
            // Fires only when the gun is within asin(8 / bullet speed) of the stored target angle,
            // either way round, and at least 8 ticks have passed since the last shot. The power
            // checked here is the one chosen on the previous tick.
            if (Math.Abs(Robocode.Util.Utils.NormalRelativeAngle(m_robot.GunHeadingRadians - m_gunTargetAngle)) < maxAngleDistance &&
                time - m_lastShoot >= 8)
            {
                BubbleBee.OutStream.WriteLine("Gun is in position, shooting " + m_bulletPower);
                m_robot.SetFire(m_bulletPower);
                m_lastShoot = time;
            }

            // Update the waves status
            for (int index = 0; index < m_waves.Count; ++index)
            {
                // Update returns a gun only once the wave has passed the robot; until then the
                // wave stays for later ticks.
                GunId gunHit = m_waves[index].Update(time);
                if (gunHit != GunId.None)
                {
                    List<GunStatsComparer> gunStats;
                    // The first credited hit against a name creates its list. Later hits either
                    // bump the existing gun's count or add an entry for that gun.
                    if (m_stats.TryGetValue(m_waves[index].Name, out gunStats))
                    {
                        // Update the stats list
                        var currentStats = gunStats.FirstOrDefault(x => x.Gun == gunHit);
                        if (currentStats != null)
                        {
                            ++currentStats.HitCount;
                        }
                        else
                        {
                            currentStats = new GunStatsComparer();
                            currentStats.Gun = gunHit;
                            currentStats.HitCount = 1;
                            gunStats.Add(currentStats);
                        }
                    }
                    else
                    {
                        gunStats = new List<GunStatsComparer>();
                        GunStatsComparer stats = new GunStatsComparer();
                        stats.HitCount = 1;
                        stats.Gun = gunHit;
                        gunStats.Add(stats);
                        m_stats.Add(m_waves[index].Name, gunStats);
                    }

                    // Stepping index back after removal makes the loop examine the element that
                    // slid into this slot.
                    m_waves.RemoveAt(index);
                    --index;
                }
            }

            float fRobotX = (float)m_robot.X;
            float fRobotY = (float)m_robot.Y;
            PointF pointGun = new PointF(fRobotX, fRobotY);
            float fCannonHeading = (float)m_robot.GunHeadingRadians;

            // Select the target
            List<TargetInfo> targets = new List<TargetInfo>();
            // One TargetInfo per tracked robot, measured from the robot's position and its current
            // gun heading.
            foreach (KeyValuePair<string, RobotTracker> pair in m_tracker.TrackingInfo)
            {
                targets.Add(new TargetInfo(pair.Value.Name, pair.Value.LastPosition, fRobotX, fRobotY, fCannonHeading));
            }
            // Sorting by ascending weight puts the preferred target first.
            IComparer<TargetInfo> targetStrategy = new AngleTargetStrategy();
            // An exception from the sort is ignored and the list keeps whatever order it has;
            // targets[0] is still taken.
            try { targets.Sort(targetStrategy); }
            catch (Exception) { }
            double fDistance = Math.Sqrt(targets[0].SquaredDistance);

            // Power for this tick's waves and for the next tick's shot comes from the distance to
            // the chosen target.
            m_bulletPower = SmartFire(fDistance);
            String strTargetName = targets[0].Name;
            double dAimingAngle = 0;
            foreach (var pair in m_tracker.TrackingInfo)
            {
                // Waves are created for every tracked robot, not just the target, so gun
                // statistics build up for all of them.
                Wave wave = new Wave(pointGun, pair.Value, m_bulletPower, time);
                if (wave.Name == strTargetName)
                {
                    // Falls back to the random gun until some gun has scored against this target.
                    GunId gun = GunId.Random;
                    List<GunStatsComparer> gunStats;
                    if (m_stats.TryGetValue(strTargetName, out gunStats) && gunStats.Count > 0)
                    {
                        // Sorting puts the gun with the most hits first; ties keep no guaranteed
                        // order.
                        gunStats.Sort(new GunStatsComparer());
                        gun = gunStats[0].Gun;
                    }
                    BubbleBee.OutStream.WriteLine("Targetting {0} with {1}", strTargetName, gun.ToString());
                    dAimingAngle = wave.GetAimingAngle(gun);
                }
                m_waves.Add(wave);
            }

            // If no wave matched the target name, dAimingAngle stays 0.
            m_gunTargetAngle = Robocode.Util.Utils.NormalAbsoluteAngle(dAimingAngle);
            // Turns by the shortest signed difference from the current gun heading.
            m_robot.SetTurnGunRightRadians(Robocode.Util.Utils.NormalRelativeAngle(dAimingAngle - fCannonHeading));
        }

        public List<Wave> Waves { get { return m_waves; } }
        public double GunTargetAngle { get { return m_gunTargetAngle; } }

        /// <summary>
        /// Power falls linearly with distance and is held between 1 and 2. A distance of 150 gives
        /// 2 - 0.5 = 1.5, 300 or more gives 1, and 0 gives 2.
        /// </summary>
        double SmartFire(double distance)
        {
            return Math.Max(2 - distance / 300, 1);
        }

    }

}
