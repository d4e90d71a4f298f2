using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Robocode;
using RalvaTo.gun;
using RalvaTo.gun.guns;
using RalvaTo.move;
using RalvaTo.tracker;
using RalvaTo.utils;
using Xunit;

namespace RalvaTo.Tests
{
    /// <summary>
    /// The rules under the jobs, part by part, on a robot whose state the tests set themselves.
    /// </summary>
    public class RuleTests
    {
        static readonly PointF Origin = new PointF(0, 0);

        static BubbleBee Robot(double width, double height, double x, double y)
        {
            BubbleBee.OutStream = TextWriter.Null;
            return new BubbleBee { BattleFieldWidth = width, BattleFieldHeight = height, X = x, Y = y };
        }

        static ScannedRobotEvent Scan(long time, double bearing, double distance)
        {
            return new ScannedRobotEvent { Name = "Rival", Time = time, Energy = 100, BearingRadians = bearing, Distance = distance };
        }

        // utils

        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(1, 1, Math.PI / 4)]
        [InlineData(1, 0, Math.PI / 2)]
        [InlineData(1, -1, 3 * Math.PI / 4)]
        [InlineData(0, -1, -Math.PI)]
        [InlineData(-1, -1, -3 * Math.PI / 4)]
        [InlineData(-1, 0, -Math.PI / 2)]
        [InlineData(-1, 1, -Math.PI / 4)]
        [InlineData(0, 0, 0)]
        public void Vector_AngleRunsClockwiseFromPlusY(float x, float y, double angle)
        {
            Assert.Equal(angle, new Vector(x, y).Angle(), 1e-6);
        }

        [Fact]
        public void BulletSpeed_FallsByThreeAPowerUnit()
        {
            Assert.Equal(11, Utils.GetBulletSpeed(3), 1e-9);
            Assert.Equal(19.7, Utils.GetBulletSpeed(0.1), 1e-9);
        }

        // tracker

        [Fact]
        public void Tracker_KeepsOneEntryPerTenTurnsOrMore()
        {
            BubbleBee robot = Robot(800, 600, 100, 100);
            RobotTrackerManager tracker = new RobotTrackerManager();
            foreach (long time in new long[] { 5, 14, 15, 24 })
                tracker.AddTrackingInfo(robot, Scan(time, 0, 50));

            Assert.Equal(new long[] { 5, 15 }, tracker.TrackingInfo["Rival"].Tracking.Select(info => info.Time));
        }

        [Fact]
        public void Tracker_DeletingAnUntrackedNameDoesNothing()
        {
            RobotTrackerManager tracker = new RobotTrackerManager();
            tracker.AddTrackingInfo(Robot(800, 600, 100, 100), Scan(1, 0, 50));
            tracker.DeleteTrackingInfo("Nobody");
            Assert.True(tracker.TrackingInfo.ContainsKey("Rival"));
        }

        [Theory]
        [InlineData(80, 60, 40)]
        // A field of 100 leaves a 20 px strip past the last whole cell; the rival stands in it.
        [InlineData(100, 90, 80)]
        public void Brain_TrainsEveryTenTurnsAndPredictsAStillRivalsCell(double fieldSize, double rivalXY, float cellCorner)
        {
            BubbleBee robot = Robot(fieldSize, fieldSize, 10, 10);
            RobotTrackerManager tracker = new RobotTrackerManager();
            // The rival stands at (rivalXY, rivalXY), in the cell whose corner is (cellCorner, cellCorner).
            tracker.AddTrackingInfo(robot, Scan(0, Math.PI / 4, (rivalXY - 10) * Math.Sqrt(2)));
            Brain brain = new Brain(robot, tracker);

            // The first training has no previous frame to learn from; the ones within ten turns are skipped.
            foreach (long time in new long[] { 10, 15, 19 })
            {
                robot.Time = time;
                brain.UpdateBrain();
            }
            Assert.Empty(brain.PredictedLocations);

            foreach (long time in new long[] { 20, 30, 40 })
            {
                robot.Time = time;
                brain.UpdateBrain();
            }
            Assert.Equal(new[] { new PointF(cellCorner, cellCorner) }, brain.PredictedLocations);
        }

        // gun

        [Fact]
        public void TargetStrategy_PutsTheLowestWeightFirst()
        {
            TargetInfo far = new TargetInfo("far", new RobotInfo(0, new PointF(0, 100), 100, 0, 0), 0, 0, 0);
            TargetInfo weakAndNear = new TargetInfo("weakAndNear", new RobotInfo(0, new PointF(0, 50), 10, 0, 0), 0, 0, 0);
            List<TargetInfo> targets = new List<TargetInfo> { far, weakAndNear };
            targets.Sort(new AngleTargetStrategy());
            Assert.Equal("weakAndNear", targets[0].Name);
        }

        [Fact]
        public void GunStats_PutTheMostHitsFirst()
        {
            List<GunStatsComparer> stats = new[] { 1, 5, 3 }.Select(hits => new GunStatsComparer { HitCount = hits }).ToList();
            stats.Sort(new GunStatsComparer());
            Assert.Equal(new[] { 5, 3, 1 }, stats.Select(s => s.HitCount));
        }

        [Fact]
        public void Wave_CreditsTheGunNearestTheRivalOnceItsRadiusPassesIt()
        {
            RobotTracker rival = new RobotTracker("Rival", new RobotInfo(0, new PointF(100, 0), 100, 0, 0));
            // Power 1 gives a speed of 17: the radius is 85 after 5 turns and 102 after 6.
            Wave first = new Wave(Origin, rival, 1, 0);
            Wave second = new Wave(Origin, rival, 1, 0);
            Assert.Equal(GunId.None, first.Update(5));
            Assert.Equal(GunId.Direct, first.Update(6));

            // Moved to straight ahead, where the Predictive gun aims while it has one sample.
            rival.AddTracking(new PointF(0, 100), Scan(10, 0, 100));
            Assert.Equal(GunId.Predictive, second.Update(6));

            // Straight behind, the rival crosses from just west to just east: its bearing wraps from
            // -pi to pi, and the Direct gun, or the Random one beside it, stays nearer than the Predictive one.
            RobotTracker behind = new RobotTracker("Rival", new RobotInfo(0, new PointF(-1, -100), 100, 0, 0));
            Wave third = new Wave(Origin, behind, 1, 0);
            behind.AddTracking(new PointF(1, -100), Scan(10, 0, 100));
            Assert.Contains(third.Update(6), new[] { GunId.Direct, GunId.Random });
        }

        [Fact]
        public void VirtualGuns_AimFromTheRivalsSamples()
        {
            // A rival 200 px ahead driving east at 2 px a turn; bullets fly at 10 px a turn, for 20 turns.
            RobotTracker rival = new RobotTracker("Rival", new RobotInfo(0, new PointF(0, 200), 100, Math.PI / 2, 0));
            Assert.Equal(0, new PredictiveGun(rival, Origin, 10, 200).CalculateAimingAngle(0));

            rival.AddTracking(new PointF(0, 200), new ScannedRobotEvent { Time = 10, HeadingRadians = Math.PI / 2, Velocity = 2 });
            // Predictive: the speed grows from 2 by 0.2 a turn, 78 px in all. Linear: 2 px a turn, 40 px.
            Assert.Equal(Math.Atan2(78, 200), new PredictiveGun(rival, Origin, 10, 200).CalculateAimingAngle(10), 1e-5);
            Assert.Equal(Math.Atan2(40, 200), new LinearGun(rival, Origin, 10, 200).CalculateAimingAngle(10), 1e-5);
            Assert.InRange(new RandomGun(rival, Origin, 10, 200).CalculateAimingAngle(10), -Math.Asin(0.8), Math.Asin(0.8));

            // Still at 2 px a turn: no acceleration, and the Predictive gun leads by 40 px like the Linear one.
            rival.AddTracking(new PointF(0, 200), new ScannedRobotEvent { Time = 20, HeadingRadians = Math.PI / 2, Velocity = 2 });
            Assert.Equal(Math.Atan2(40, 200), new PredictiveGun(rival, Origin, 10, 200).CalculateAimingAngle(20), 1e-5);
        }

        [Fact]
        public void GunManager_DoesNothingWithNothingTracked()
        {
            BubbleBee robot = Robot(800, 600, 100, 100);
            GunManager gun = new GunManager(robot, new RobotTrackerManager());
            gun.Execute(20);
            Assert.Empty(gun.Waves);
            Assert.Equal(0, robot.GunTurnRemaining);
            Assert.Equal(0, robot.FirePower);
        }

        [Fact]
        public void GunManager_FiresOnlyWhenAlignedAndEightTurnsOn()
        {
            BubbleBee robot = Robot(800, 600, 100, 100);
            RobotTrackerManager tracker = new RobotTrackerManager();
            // 450 px east: past 300 px the power stays at 1, whose bullets fly at 17 px a turn.
            tracker.AddTrackingInfo(robot, Scan(1, Math.PI / 2, 450));
            GunManager gun = new GunManager(robot, tracker);
            gun.Execute(1);

            robot.GunHeadingRadians = gun.GunTargetAngle;
            gun.Execute(7);
            Assert.Equal(0, robot.FirePower);

            robot.GunHeadingRadians = gun.GunTargetAngle + Math.Asin(8.0 / 17) + 0.01;
            gun.Execute(8);
            Assert.Equal(0, robot.FirePower);

            robot.GunHeadingRadians = gun.GunTargetAngle;
            gun.Execute(9);
            Assert.Equal(1, robot.FirePower, 1e-9);
            Assert.Equal(4, gun.Waves.Count);

            // The target just east of north, the gun just west of it: 0.02 apart across zero. The
            // first power, 0.7, is the one checked.
            robot = Robot(800, 600, 100, 100);
            robot.GunHeadingRadians = 0.01;
            gun = new GunManager(robot, tracker);
            robot.GunHeadingRadians = 2 * Math.PI - 0.01;
            gun.Execute(8);
            Assert.Equal(0.7, robot.FirePower, 1e-9);
        }

        // move

        [Fact]
        public void GravitySource_PushesAwayByForceOverSquaredDistanceUntilItExpires()
        {
            GravitySource source = new GravitySource(0, 0, 20, 50);
            Vector push = source.GetForce(new PointF(0, 100));
            Assert.Equal(0, push.X, 1e-9);
            Assert.Equal(0.002, push.Y, 1e-6);
            Assert.False(source.HasExpired(49));
            Assert.True(source.HasExpired(50));
        }

        [Fact]
        public void WallGravitySource_ActsOnOneAxisOnly()
        {
            Vector push = new WallGravitySource(Origin, WallGravitySourceDirection.Vertical, 20).GetForce(new PointF(50, 100));
            Assert.Equal(0, push.X);
            Assert.Equal(0.002, push.Y, 1e-6);

            push = new WallGravitySource(new PointF(800, 600), WallGravitySourceDirection.Horizontal, 20).GetForce(new PointF(750, 100));
            Assert.Equal(-0.008, push.X, 1e-6);
            Assert.Equal(0, push.Y);
        }

        [Fact]
        public void MoveManager_BacksAwayFromAForceBehindAndGoesAheadToOneInFront()
        {
            BubbleBee robot = Robot(800, 600, 200, 300);
            RobotTrackerManager tracker = new RobotTrackerManager();
            // A rival 20 px ahead pushes south.
            tracker.AddTrackingInfo(robot, Scan(1, 0, 20));
            MoveManager move = new MoveManager(robot, tracker);

            move.Execute(1);
            Assert.Equal(-50, robot.DistanceRemaining);
            Assert.Equal(Math.PI, Math.Abs(robot.TurnRemaining), 0.1);

            robot.HeadingRadians = Math.PI;
            move.Execute(2);
            Assert.Equal(50, robot.DistanceRemaining);
            Assert.Equal(0, robot.TurnRemaining, 0.1);
        }

        [Fact]
        public void MoveManager_KeepsAHitForOneHundredTurnsAndRenewsRandomPointsAfterOneHundred()
        {
            BubbleBee robot = Robot(800, 600, 200, 300);
            MoveManager move = new MoveManager(robot, new RobotTrackerManager());
            move.AddHitByBulletInfo(new HitByBulletEvent { Time = 10, Bullet = new Bullet { X = 210, Y = 300 } });
            List<GravitySource> randomPoints = move.m_randomForces.ToList();

            move.Execute(100);
            Assert.Contains(move.allSources, source => source.Location == new PointF(210, 300));
            Assert.Equal(randomPoints, move.m_randomForces);

            move.Execute(110);
            Assert.DoesNotContain(move.allSources, source => source.Location == new PointF(210, 300));
            Assert.Empty(randomPoints.Intersect(move.m_randomForces));
        }
    }
}
