/*
 * Anti-gravity movement. Every Execute rebuilds a list of repelling sources (walls, field centre,
 * each tracked robot, live bullet-hit points and a few random points) and sums their pushes at the
 * robot's position. The robot turns toward the summed direction. It is set to drive 50 units
 * forward when that turn is within a quarter turn and backward otherwise, and its maximum speed
 * follows a cosine between 4 and 8. Random points are redrawn after more than 100 ticks;
 * bullet-hit points, added by AddHitByBulletInfo, drop out 100 ticks after the hit.
 */
using Robocode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RalvaTo.tracker;
using RalvaTo.utils;


namespace RalvaTo.move
{
    class MoveManager
    {
        AdvancedRobot m_robot;
        RobotTrackerManager m_tracker;

        // Forces
        List<GravitySource> m_wallsForces; // Walls
        List<GravitySource> m_expirationForces; // Expiring sources (bullet, energy loss, ...)
        public List<GravitySource> m_randomForces;
        System.Random m_random;

        long m_lastTimeOfRandom;
        /// <summary>
        /// Holds the sources used on the latest Execute; it is cleared and refilled on every call.
        /// </summary>
        public List<GravitySource> allSources = new List<GravitySource>();

        /// <summary>
        /// Sum of all pushes on the latest Execute, before any scaling.
        /// </summary>
        public Vector forceOnRobot = new Vector(); // For debug display only

        /// <summary>
        /// Robots push harder than walls, the centre or random points, and a robot's push is
        /// further scaled by its energy in Execute.
        /// </summary>
        private readonly float RobotsForce = 50;
        private readonly float WallsForce = 20;
        private readonly float CenterForce = 10;
        private readonly float BulletForce = 10;
        private readonly long BulletForceExpiration = 100;
        private readonly float EnergyDropForce = 30;
        private readonly long EnergyDropExpiration = 300;
        private readonly float RandomForce = 5;

        /// <summary>
        /// Walls and the centre are built once here from the battlefield size and reused every
        /// tick; the random points are drawn for the first time here.
        /// </summary>
        public MoveManager(AdvancedRobot robot, RobotTrackerManager tracker)
        {
            m_random = new System.Random();

            m_robot = robot;
            m_tracker = tracker;
            m_lastTimeOfRandom = 0;

            // Creates the walls
            m_wallsForces = new List<GravitySource>();
            m_expirationForces = new List<GravitySource>();
            m_randomForces = new List<GravitySource>();

            float fieldWidth = (float)m_robot.BattleFieldWidth;
            float halfWidth = fieldWidth / 2;
            float fieldHeight = (float)m_robot.BattleFieldHeight;
            float halfHeight = fieldHeight / 2;

            // The first pair sits at the origin and the second at the far corner. A horizontal
            // source pushes only along X and a vertical one only along Y, so the four act as the
            // left, bottom, right and top walls.
            m_wallsForces.Add(new WallGravitySource(new PointF(0, 0), WallGravitySourceDirection.Horizontal, WallsForce));
            m_wallsForces.Add(new WallGravitySource(new PointF(0, 0), WallGravitySourceDirection.Vertical, WallsForce));
            m_wallsForces.Add(new WallGravitySource(new PointF(fieldWidth, fieldHeight), WallGravitySourceDirection.Horizontal, WallsForce));
            m_wallsForces.Add(new WallGravitySource(new PointF(fieldWidth, fieldHeight), WallGravitySourceDirection.Vertical, WallsForce));

            // Center of the battlefield
            m_wallsForces.Add(new GravitySource(halfWidth, halfHeight, CenterForce));

            GenerateRandomForces();
        }

        /// <summary>
        /// Generete a list of random forces pton the battlefield
        /// </summary>
        private void GenerateRandomForces()
        {
            // Old points are discarded, so at most three random sources exist at once.
            m_randomForces.Clear();

            // Generate X random points with a random forces
            int nbPoints = 3;
            for (int i = 0; i < nbPoints; i++)
            {
                m_randomForces.Add(new GravitySource(
                    new PointF((float)(m_robot.BattleFieldWidth * m_random.NextDouble()), (float)(m_robot.BattleFieldHeight * m_random.NextDouble())),
                    RandomForce, long.MaxValue));
            }
        }

        /// <summary>
        /// Main method, Execute the drift based on the sources
        /// </summary>
        /// <param name="lTime">Current time</param>
        public void Execute(long lTime)
        {
            // Cleared on each call so that sources from earlier ticks, including robots no longer
            // tracked, do not linger.
            allSources.Clear();

            // Add walls
            allSources.AddRange(m_wallsForces);

            // Add robots
            foreach (KeyValuePair<string, RobotTracker> pair in m_tracker.TrackingInfo)
            {
                // The push is 25 at zero energy and 50 at 100 energy, so robots with more energy
                // push harder.
                allSources.Add(new GravitySource(pair.Value.LastPosition.Location, (1 + (float)(pair.Value.LastPosition.Energy / 100)) * RobotsForce/2, long.MaxValue));
            }

            // Add expiring forces
            m_expirationForces = m_expirationForces.Where(x => !x.HasExpired(lTime)).ToList();
            // Expired hit points were filtered out just before, so only those still within their
            // 100 ticks are added.
            allSources.AddRange(m_expirationForces);

            // Add random forces
            if (lTime - m_lastTimeOfRandom > 100)
            {
                // Regeneration happens once more than 100 ticks have passed since the last one,
                // which is tick 101 the first time.
                m_lastTimeOfRandom = lTime;
                GenerateRandomForces();
            }
            allSources.AddRange(m_randomForces);

            // Get our current position
            PointF position = new PointF((float)m_robot.X, (float)m_robot.Y);

            // Starts at zero; the loop adds each source's push measured at the robot's current
            // position.
            Vector direction = new Vector();

            // Compute the directions given by the different forces
            foreach (GravitySource source in allSources)
            {
                Vector directionToAdd = source.GetForce(position);
                direction += directionToAdd;

            }
            
            forceOnRobot = direction; // Debug

            // Determine the angle toward follow
            double angle = direction.Angle();

            // Determine the delta angle to get
            double robotHeadingInRadians = m_robot.HeadingRadians;

            // Signed turn needed to face the summed direction, in [-π, π).
            double dRotation = Robocode.Util.Utils.NormalRelativeAngle(angle - robotHeadingInRadians);
            m_robot.SetTurnRightRadians(dRotation);

            // Anti-gravity movement
            if (dRotation < -Math.PI / 2)
            {
                // When the needed turn is more than a quarter turn either way, the robot is set to
                // back up 50 units instead of driving forward.
                m_robot.SetAhead(-50);
            }
            else if (dRotation > Math.PI / 2)
            {
                m_robot.SetAhead(-50);
            }
            else
            {
                // The 50 units are re-issued every tick, so the robot keeps moving while its
                // direction is updated. The maximum speed set after this is 8 × (0.75 + 0.25
                // cos(t/90)), which is 8 at tick 0 and 4 near tick 283.
                m_robot.SetAhead(50);
            }

            // Moves Us
            m_robot.MaxVelocity = Rules.MAX_VELOCITY * (0.75 + 0.25 * Math.Cos(lTime / 90.0));
        }

        /// <summary>
        /// Add a Bullet Hit by Robocode
        /// </summary>
        /// <param name="evnt">Event created by RoboCode</param>
        internal void AddHitByBulletInfo(HitByBulletEvent evnt)
        {
            // Places a source at the bullet's position that lasts until 100 ticks after the
            // event's time.
            m_expirationForces.Add(new GravitySource((float)evnt.Bullet.X, (float)evnt.Bullet.Y, BulletForce, evnt.Time + BulletForceExpiration));
        }
    }
}
