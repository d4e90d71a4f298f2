// Stand-in for the tank-battle engine: a plain turn loop that plays one robot against rivals that drive straight.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Robocode.Util;

namespace Robocode
{
    /// <summary>
    /// A shot that the robot fired: the turn, the power, and the gun's heading and position.
    /// </summary>
    public class Shot
    {
        public long Turn { get; internal set; }
        public double Power { get; internal set; }
        public double HeadingRadians { get; internal set; }
        public double X { get; internal set; }
        public double Y { get; internal set; }
    }

    public class Battle
    {
        const double HalfTank = 18;

        class Rival
        {
            public string Name;
            public double X, Y, HeadingRadians, Velocity, Energy = 100;
            public bool Alive = true;
        }

        class BattleOverException : Exception { }

        /// <summary>
        /// Draws on the frame; the battle's transform makes y grow upward.
        /// </summary>
        class FieldGraphics : IGraphics
        {
            readonly Graphics m_graphics;

            public FieldGraphics(Graphics graphics) { m_graphics = graphics; }

            public void DrawLine(Pen pen, PointF point1, PointF point2) { m_graphics.DrawLine(pen, point1, point2); }
            public void DrawEllipse(Pen pen, float x, float y, float width, float height) { m_graphics.DrawEllipse(pen, x, y, width, height); }
            public void DrawRectangle(Pen pen, float x, float y, float width, float height) { m_graphics.DrawRectangle(pen, x, y, width, height); }
        }

        readonly AdvancedRobot m_robot;
        readonly long m_turns;
        readonly List<Rival> m_rivals = new List<Rival>();
        readonly List<Tuple<long, string>> m_hits = new List<Tuple<long, string>>();
        readonly List<Tuple<long, string>> m_deaths = new List<Tuple<long, string>>();

        public Battle(AdvancedRobot robot, double width, double height, double x, double y, long turns)
        {
            m_robot = robot;
            m_turns = turns;
            robot.m_battle = this;
            robot.BattleFieldWidth = width;
            robot.BattleFieldHeight = height;
            robot.X = x;
            robot.Y = y;
            Shots = new List<Shot>();
            Frame = new Bitmap((int)width, (int)height);
        }

        public List<Shot> Shots { get; private set; }

        /// <summary>The last picture that the robot painted on.</summary>
        public Bitmap Frame { get; private set; }

        public void AddRival(string name, double x, double y, double headingRadians, double velocity)
        {
            m_rivals.Add(new Rival { Name = name, X = x, Y = y, HeadingRadians = headingRadians, Velocity = velocity });
        }

        /// <summary>On that turn, a bullet of the rival hits the robot.</summary>
        public void ScriptHit(long turn, string shooter)
        {
            m_hits.Add(Tuple.Create(turn, shooter));
        }

        public void ScriptDeath(long turn, string name)
        {
            m_deaths.Add(Tuple.Create(turn, name));
        }

        /// <summary>
        /// Calls the robot's Run(); each Scan() plays a turn, and the one after the last turn ends Run().
        /// </summary>
        public void Run()
        {
            try
            {
                m_robot.Run();
            }
            catch (BattleOverException)
            {
            }
        }

        internal void PlayTurn()
        {
            AdvancedRobot robot = m_robot;
            if (robot.Time >= m_turns)
                throw new BattleOverException();

            // Here a shot goes out whenever a power is set, with no gun heat and no energy cost;
            // Robocode fires only once the gun has cooled and takes the power from the robot's
            // energy.
            if (robot.FirePower > 0)
            {
                Shots.Add(new Shot { Turn = robot.Time + 1, Power = robot.FirePower, HeadingRadians = robot.GunHeadingRadians, X = robot.X, Y = robot.Y });
                robot.FirePower = 0;
            }

            double bodyTurn = Limit(robot.TurnRemaining, Degrees(10 - 0.75 * Math.Abs(robot.Velocity)));
            robot.TurnRemaining -= bodyTurn;
            robot.HeadingRadians = Utils.NormalAbsoluteAngle(robot.HeadingRadians + bodyTurn);

            double gunTurn = Limit(robot.GunTurnRemaining, Degrees(20));
            robot.GunTurnRemaining -= gunTurn;
            if (!robot.IsAdjustGunForRobotTurn)
                gunTurn += bodyTurn;
            robot.GunHeadingRadians = Utils.NormalAbsoluteAngle(robot.GunHeadingRadians + gunTurn);

            double radarStart = robot.RadarHeadingRadians;
            // Here the radar turns only by its own command; in Robocode it also carries the body's
            // and gun's turns unless the robot sets it to adjust for them.
            double radarTurn = Limit(robot.RadarTurnRemaining, Degrees(45));
            robot.RadarTurnRemaining -= radarTurn;
            robot.RadarHeadingRadians = Utils.NormalAbsoluteAngle(radarStart + radarTurn);

            // Toward the distance left, speed rises by at most 1 and falls by at most 2 a turn.
            double wanted = Math.Sign(robot.DistanceRemaining) * Math.Min(robot.MaxVelocity, Math.Abs(robot.DistanceRemaining));
            bool speedsUp = Math.Abs(wanted) > Math.Abs(robot.Velocity) && wanted * robot.Velocity >= 0;
            robot.Velocity += Limit(wanted - robot.Velocity, speedsUp ? 1 : 2);
            robot.DistanceRemaining -= robot.Velocity;
            double x = robot.X + robot.Velocity * Math.Sin(robot.HeadingRadians);
            double y = robot.Y + robot.Velocity * Math.Cos(robot.HeadingRadians);
            // Here hitting a wall only stops the robot; in Robocode an AdvancedRobot also loses
            // energy when it hits a wall.
            robot.X = Clamp(x, HalfTank, robot.BattleFieldWidth - HalfTank);
            robot.Y = Clamp(y, HalfTank, robot.BattleFieldHeight - HalfTank);
            if (robot.X != x || robot.Y != y)
                robot.Velocity = 0;

            foreach (Rival rival in m_rivals.Where(r => r.Alive))
            {
                x = rival.X + rival.Velocity * Math.Sin(rival.HeadingRadians);
                y = rival.Y + rival.Velocity * Math.Cos(rival.HeadingRadians);
                if (x != Clamp(x, HalfTank, robot.BattleFieldWidth - HalfTank) || y != Clamp(y, HalfTank, robot.BattleFieldHeight - HalfTank))
                {
                    rival.HeadingRadians = Utils.NormalAbsoluteAngle(rival.HeadingRadians + Math.PI);
                }
                else
                {
                    rival.X = x;
                    rival.Y = y;
                }
            }

            robot.Time++;

            foreach (Rival rival in m_rivals.Where(r => r.Alive))
            {
                double bearing = Math.Atan2(rival.X - robot.X, rival.Y - robot.Y);
                double fromRadar = Utils.NormalRelativeAngle(bearing - radarStart);
                // Here any rival inside the swept arc is seen at any distance; Robocode's radar
                // reaches only 1200 px.
                if (radarTurn >= 0 ? fromRadar >= 0 && fromRadar <= radarTurn : fromRadar <= 0 && fromRadar >= radarTurn)
                {
                    robot.OnScannedRobot(new ScannedRobotEvent
                    {
                        Time = robot.Time,
                        Name = rival.Name,
                        Energy = rival.Energy,
                        BearingRadians = Utils.NormalRelativeAngle(bearing - robot.HeadingRadians),
                        Distance = Distance(robot.X, robot.Y, rival),
                        HeadingRadians = rival.HeadingRadians,
                        Velocity = rival.Velocity
                    });
                }
            }

            foreach (Tuple<long, string> hit in m_hits.Where(h => h.Item1 == robot.Time))
            {
                // The bullet strikes the edge of the robot's body that faces the shooter.
                Rival shooter = m_rivals.First(r => r.Name == hit.Item2);
                double scale = HalfTank / Distance(robot.X, robot.Y, shooter);
                Bullet bullet = new Bullet { X = robot.X + (shooter.X - robot.X) * scale, Y = robot.Y + (shooter.Y - robot.Y) * scale };
                robot.OnHitByBullet(new HitByBulletEvent { Time = robot.Time, Bullet = bullet });
            }

            foreach (Tuple<long, string> death in m_deaths.Where(d => d.Item1 == robot.Time))
            {
                m_rivals.First(r => r.Name == death.Item2).Alive = false;
                robot.OnRobotDeath(new RobotDeathEvent { Time = robot.Time, Name = death.Item2 });
            }

            Paint();
        }

        void Paint()
        {
            using (Graphics graphics = Graphics.FromImage(Frame))
            {
                graphics.Clear(Color.Black);
                graphics.TranslateTransform(0, Frame.Height);
                graphics.ScaleTransform(1, -1);
                MarkTank(graphics, m_robot.BodyColor, m_robot.X, m_robot.Y);
                foreach (Rival rival in m_rivals.Where(r => r.Alive))
                    MarkTank(graphics, Color.Gray, rival.X, rival.Y);
                m_robot.OnPaint(new FieldGraphics(graphics));
            }
        }

        static void MarkTank(Graphics graphics, Color color, double x, double y)
        {
            using (Brush brush = new SolidBrush(color))
                graphics.FillRectangle(brush, (float)(x - HalfTank), (float)(y - HalfTank), (float)(2 * HalfTank), (float)(2 * HalfTank));
        }

        static double Distance(double x, double y, Rival rival)
        {
            return Math.Sqrt((rival.X - x) * (rival.X - x) + (rival.Y - y) * (rival.Y - y));
        }

        static double Degrees(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        static double Limit(double value, double max)
        {
            return Clamp(value, -max, max);
        }

        static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
