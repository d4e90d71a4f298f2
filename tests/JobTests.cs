/*
 * Plays one shortened battle and checks the robot's inner parts, read by reflection, for how it
 * starts, sweeps its radar, tracks rivals, moves, aims and paints. SharedBattle builds and runs
 * the battle once, in its constructor. xUnit's class fixture then hands that same instance to
 * every JobTests test, so each test reads the state left after the same 30 turns, and anything a
 * test adds stays there for the tests run after it. RecordingGraphics stands in for the painting
 * surface, so that OnPaint's calls can be compared with the values the robot computed. The radar
 * test runs a battle of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Robocode;
using RalvaTo.gun;
using RalvaTo.move;
using RalvaTo.tracker;
using RalvaTo.utils;
using Xunit;

namespace RalvaTo.Tests
{
    /// <summary>
    /// The example's battle, shortened: a still rival close ahead that dies on turn 28, a moving rival
    /// whose bullet hits BubbleBee on turn 29.
    /// </summary>
    public class SharedBattle
    {
        /// <summary>
        /// The death on turn 28 and the hit on turn 29 both fall inside these 30 turns.
        /// </summary>
        public const long Turns = 30;
        /// <summary>
        /// The Sitter has velocity 0, so the tests can measure shot distances from this fixed spot.
        /// </summary>
        internal static readonly PointF SitterPlace = new PointF(300, 380);

        public SharedBattle()
        {
            Robot = new BubbleBee();
            // The field is 800 by 600 and BubbleBee starts at (300, 300), so the Sitter stands 80
            // px straight north of it.
            Battle = new Battle(Robot, 800, 600, 300, 300, Turns);
            Battle.AddRival("Sitter", SitterPlace.X, SitterPlace.Y, 0, 0);
            Battle.AddRival("Walker", 600, 150, 0, 4);
            Battle.ScriptDeath(28, "Sitter");
            Battle.ScriptHit(29, "Walker");
            // Run returns only after the turn limit has ended the robot's Run loop, so all 30
            // turns are played here.
            Battle.Run();
        }

        public BubbleBee Robot { get; private set; }
        public Battle Battle { get; private set; }
        /// <summary>
        /// A renamed field makes GetField return null, and the GetValue call on it then throws.
        /// </summary>
        internal RobotTrackerManager Tracker { get { return Part<RobotTrackerManager>(Robot, "m_tracker"); } }
        internal GunManager Gun { get { return Part<GunManager>(Robot, "m_gunManager"); } }
        internal MoveManager Move { get { return Part<MoveManager>(Robot, "m_moveManager"); } }
        internal Brain Brain { get { return Part<Brain>(Robot, "m_brain"); } }

        internal static T Part<T>(object owner, string field)
        {
            // The lookup covers only non-public instance fields of the owner's runtime type.
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }

    /// <summary>Keeps what OnPaint draws, by pen colour.</summary>
    class RecordingGraphics : IGraphics
    {
        /// <summary>
        /// Each call is kept with its pen colour in call order, so tests can pick lines by colour
        /// and match ellipses to waves by index.
        /// </summary>
        public readonly List<Tuple<Color, PointF, PointF>> Lines = new List<Tuple<Color, PointF, PointF>>();
        public readonly List<Tuple<Color, RectangleF>> Ellipses = new List<Tuple<Color, RectangleF>>();
        public readonly List<Tuple<Color, RectangleF>> Rectangles = new List<Tuple<Color, RectangleF>>();

        public void DrawLine(Pen pen, PointF point1, PointF point2) { Lines.Add(Tuple.Create(pen.Color, point1, point2)); }
        public void DrawEllipse(Pen pen, float x, float y, float width, float height) { Ellipses.Add(Tuple.Create(pen.Color, new RectangleF(x, y, width, height))); }
        public void DrawRectangle(Pen pen, float x, float y, float width, float height) { Rectangles.Add(Tuple.Create(pen.Color, new RectangleF(x, y, width, height))); }
    }

    public class JobTests : IClassFixture<SharedBattle>
    {
        readonly SharedBattle m_battle;

        public JobTests(SharedBattle battle)
        {
            m_battle = battle;
        }

        /// <summary>
        /// The difference is wrapped into [-pi, pi) before taking its size, so 0.1 and 2pi - 0.1
        /// come out 0.2 apart rather than nearly 2pi.
        /// </summary>
        static double AngleBetween(double angle1, double angle2)
        {
            return Math.Abs(Robocode.Util.Utils.NormalRelativeAngle(angle1 - angle2));
        }

        [Fact]
        public void Start_RunSetsUpTheRobotAndLoopsOncePerTurn()
        {
            BubbleBee robot = m_battle.Robot;
            // Time stops at exactly 30 because the battle ends once Time reaches the limit. With
            // 30 turns, the top speed checked below is 8 × (0.75 + 0.25 × cos(1/3)) ≈ 7.89.
            Assert.Equal(SharedBattle.Turns, robot.Time);
            Assert.True(robot.IsAdjustGunForRobotTurn);
            Assert.Same(robot.Out, BubbleBee.OutStream);
            // The last loop pass set the top speed for the last turn.
            Assert.Equal(Rules.MAX_VELOCITY * (0.75 + 0.25 * Math.Cos(SharedBattle.Turns / 90.0)), robot.MaxVelocity, 1e-9);
        }

        [Fact]
        public void Radar_FullSweepFindsARivalBehindTheOscillation()
        {
            BubbleBee robot = new BubbleBee();
            // BubbleBee stands at (400, 450) and the rival stands 300 px straight south of it. The
            // battle lasts 25 turns.
            Battle battle = new Battle(robot, 800, 600, 400, 450, 25);
            battle.AddRival("Behind", 400, 150, 0, 0);
            battle.Run();

            long firstSeen = SharedBattle.Part<RobotTrackerManager>(robot, "m_tracker").TrackingInfo["Behind"].Tracking[0].Time;
            // The rival must go unseen by the first sweeps but must be seen before the battle
            // ends.
            Assert.InRange(firstSeen, 17, 25);
        }

        [Fact]
        public void Tracking_PlacesARivalAtItsTrueSpotAndForgetsItAtItsDeath()
        {
            RobotInfo walker = m_battle.Tracker.TrackingInfo["Walker"].LastPosition;
            Assert.Equal(600, walker.Location.X, 0.01);
            // The Walker starts at y 150 and drives north 4 px a turn, so a sample from turn t
            // puts it at y 150 + 4t. A sample from turn 29, for example, gives 266.
            Assert.Equal(150 + 4 * walker.Time, walker.Location.Y, 0.01);

            // The Sitter died on turn 28, and the death handler removed its entry.
            Assert.False(m_battle.Tracker.TrackingInfo.ContainsKey("Sitter"));
            // Its last waves are still out, so it was tracked until it died.
            Assert.Contains(m_battle.Gun.Waves, wave => wave.Name == "Sitter");
        }

        [Fact]
        public void Movement_BacksAwayFromACloseRival()
        {
            // Without the rival's push the centre's would send it west, not south.
            Assert.True(m_battle.Robot.Y < 300 - 50, "Y = " + m_battle.Robot.Y);
        }

        [Fact]
        public void Movement_BulletHitTurnsTheForceAwayFromTheHitPoint()
        {
            // This is the one source whose expiry is not long.MaxValue, which the test takes to be
            // the hit from turn 29.
            GravitySource hit = m_battle.Move.allSources.Single(source => source.ExpirationTime != long.MaxValue);
            // The force should point within 0.2 rad of this line, which runs from the hit point to
            // the robot's end position.
            Vector away = new Vector(hit.Location, new PointF((float)m_battle.Robot.X, (float)m_battle.Robot.Y));
            Assert.True(AngleBetween(away.Angle(), m_battle.Move.forceOnRobot.Angle()) < 0.2);
        }

        [Fact]
        public void Gun_FiresAtTheRivalWithThePowerThatSuitsTheDistance()
        {
            // Until its death the Sitter is the target; the power was chosen a turn before the shot.
            List<Shot> shots = m_battle.Battle.Shots.Where(shot => shot.Turn < 28).ToList();
            Assert.NotEmpty(shots);
            foreach (Shot shot in shots)
            {
                // This is the distance from where the gun stood when it fired to the Sitter. At
                // 120 px, for example, the expected power is max(2 - 0.4, 1) = 1.6.
                double distance = new Vector(new PointF((float)shot.X, (float)shot.Y), SharedBattle.SitterPlace).Length();
                // The 0.03 tolerance covers the turn between choosing the power and firing: a 9 px
                // change in distance moves the power by 0.03.
                Assert.Equal(Math.Max(2 - distance / 300, 1), shot.Power, 0.03);
            }
        }

        [Fact]
        public void Paint_DrawsTheAimLineAndTheForceDirection()
        {
            RecordingGraphics graphics = new RecordingGraphics();
            m_battle.Robot.OnPaint(graphics);

            // Colours are compared by ARGB because Color's Equals also compares whether a colour
            // is named. Single requires exactly one red aim line and exactly one cyan force line.
            var aim = graphics.Lines.Single(line => line.Item1.ToArgb() == Color.Red.ToArgb());
            var force = graphics.Lines.Single(line => line.Item1.ToArgb() == Color.Cyan.ToArgb());
            Assert.Equal(new PointF((float)m_battle.Robot.X, (float)m_battle.Robot.Y), aim.Item2);
            Vector aimLine = new Vector(aim.Item2, aim.Item3);
            // The aim line is 1000 px long from the robot along the gun's target angle; the force
            // line below it is 50 px long.
            Assert.Equal(1000, aimLine.Length(), 0.01);
            Assert.True(AngleBetween(m_battle.Gun.GunTargetAngle, aimLine.Angle()) < 0.001);
            Vector forceLine = new Vector(force.Item2, force.Item3);
            Assert.Equal(50, forceLine.Length(), 0.01);
            Assert.True(AngleBetween(m_battle.Move.forceOnRobot.Angle(), forceLine.Angle()) < 0.001);
        }

        [Fact]
        public void Paint_DrawsEachWaveAsACircleOfItsRadius()
        {
            RecordingGraphics graphics = new RecordingGraphics();
            m_battle.Robot.OnPaint(graphics);

            List<Wave> waves = m_battle.Gun.Waves;
            Assert.NotEmpty(waves);
            // There is one blue ellipse for each wave, drawn in the order of Gun.Waves. Each
            // ellipse is the square around the gun position whose side is twice the distance the
            // wave has travelled.
            Assert.Equal(waves.Count, graphics.Ellipses.Count);
            for (int i = 0; i < waves.Count; i++)
            {
                float radius = (float)waves[i].Distance;
                Assert.Equal(Color.Blue.ToArgb(), graphics.Ellipses[i].Item1.ToArgb());
                Assert.Equal(new RectangleF(waves[i].GunPosition.X - radius, waves[i].GunPosition.Y - radius, 2 * radius, 2 * radius), graphics.Ellipses[i].Item2);
            }
        }

        [Fact]
        public void Brain_IsTrainedByTheLoopAndItsPredictionsAreDrawn()
        {
            Brain brain = m_battle.Brain;
            // The last pass trained on the tracker's grid: the Walker's cell alone is set.
            float[] inputMap = SharedBattle.Part<float[]>(brain, "m_inputMap");
            PointF walker = m_battle.Tracker.TrackingInfo["Walker"].LastPosition.Location;
            // This is a row-major index over 800 / CellSize columns. With a cell size of 40, for
            // example, a point at (600, 266) lands in column 15, row 6, so its index is 15 + 6 ×
            // 20 = 135.
            int walkerCell = (int)walker.X / Brain.CellSize + (int)walker.Y / Brain.CellSize * (800 / Brain.CellSize);
            // The map must be one-hot, with 1 at that cell and 0 everywhere else.
            Assert.Equal(Enumerable.Range(0, inputMap.Length).Select(i => i == walkerCell ? 1f : 0f), inputMap);

            // Whatever the network predicts is drawn, one yellow cell for each prediction.
            brain.PredictedLocations.Add(new PointF(120, 80));
            RecordingGraphics graphics = new RecordingGraphics();
            m_battle.Robot.OnPaint(graphics);
            // In list order, each prediction becomes a CellSize square cornered at its point, and
            // that includes the (120, 80) just added.
            Assert.Equal(brain.PredictedLocations.Select(p => new RectangleF(p.X, p.Y, Brain.CellSize, Brain.CellSize)), graphics.Rectangles.Select(r => r.Item2));
            Assert.All(graphics.Rectangles, r => Assert.Equal(Color.Yellow.ToArgb(), r.Item1.ToArgb()));
        }
    }
}
