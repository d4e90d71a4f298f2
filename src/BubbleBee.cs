/*
 * Drives one robot. Run wires a tracker, a gun, movement and a brain together, then loops forever:
 * each pass scans, lets movement, gun and brain queue their actions, and steers the radar. Scan
 * events feed the shared RobotTrackerManager, which GunManager and MoveManager read on their next
 * Execute, and bullet hits are passed to MoveManager as short-lived repulsors. The radar
 * alternates between a full spin and a narrow sweep centred on the angle the gun is aiming at.
 * OnPaint draws the gun aim, the net movement force, live waves and the brain's predicted cells.
 */
using System;
using Robocode;
using System.Drawing;
using System.IO;
using RalvaTo.tracker;
using RalvaTo.gun;
using RalvaTo.utils;
using RalvaTo.move;

namespace RalvaTo
{
    public class BubbleBee : AdvancedRobot
    {
        /// <summary>
        /// Half-width of the narrow radar sweep, π/4 either side of the gun's target angle; it is
        /// also the per-tick radar turn requested during the sweep.
        /// </summary>
        const double ScanAngleRange = 0.25 * Math.PI;

        static Color[] s_colors =
        {
            Color.Blue, Color.White, Color.Yellow, Color.Green, Color.Brown,
            Color.Gray, Color.Purple, Color.Teal, Color.Turquoise, Color.Tomato
        };

        /// <summary>
        /// All four managers share the one tracker instance created in Run, so they see the same
        /// enemy data.
        /// </summary>
        RobotTrackerManager m_tracker;
        GunManager m_gunManager;
        MoveManager m_moveManager;
        Brain m_brain;

        // Use this if you want to write debug information
        public static TextWriter OutStream;

        public override void Run()
        {
            SetColors(Color.Yellow, Color.Black, Color.Yellow, Color.Yellow, Color.LightYellow);
            // Lets the gun turn independently of body turns, so MoveManager's turning does not
            // disturb the aim set by GunManager.
            IsAdjustGunForRobotTurn = true;
            // Set before the managers run, since GunManager writes its log lines through this
            // static writer.
            OutStream = Out;

            m_tracker = new RobotTrackerManager();
            m_gunManager = new GunManager(this, m_tracker);
            m_moveManager = new MoveManager(this, m_tracker);
            m_brain = new Brain(this, m_tracker);

            // Start tick of the current scan cycle. With 0 here, the radar sweeps until tick 16,
            // spins fully from tick 17 to 25, is reset at 25, and spins again from tick 42.
            long lRadarScanTime = 0;
            bool bRadarTurningRight = true;

            while (true)
            {
                // Scan ends the turn and fires scan events, which update the tracker before the
                // managers read it in this pass.
                Scan();

                m_moveManager.Execute(Time);
                m_gunManager.Execute(Time);
                m_brain.UpdateBrain();

                if (Time - lRadarScanTime > 16)
                {
                    // 3π is more than a full turn, so the radar keeps spinning at its maximum rate
                    // through the whole full-scan window.
                    SetTurnRadarRightRadians(3.0 * Math.PI);
                    Out.WriteLine("Full scan");
                    if (Time - lRadarScanTime > 24)
                        lRadarScanTime = Time;
                }
                else
                {
                    // Radar oscillation
                    double deltaAngle = Robocode.Util.Utils.NormalRelativeAngle(RadarHeadingRadians - m_gunManager.GunTargetAngle);
                    // deltaAngle is the radar's offset from the gun's target angle in [-π, π).
                    // Reaching either edge of the ±π/4 arc flips the sweep direction, and inside
                    // the arc the previous direction carries on.
                    if (deltaAngle >= ScanAngleRange)
                    {
                        bRadarTurningRight = false;
                        Out.WriteLine("above max arc");
                    }
                    else if (deltaAngle <= -ScanAngleRange)
                    {
                        bRadarTurningRight = true;
                        Out.WriteLine("below min arc");
                    }
                    Out.WriteLine("Scan Arc [{0} -- {1} -- {2}]", -ScanAngleRange, deltaAngle, ScanAngleRange);

                    // Each tick asks for a π/4 turn in the current direction, so the radar swings
                    // back and forth across the target angle.
                    if (bRadarTurningRight)
                        SetTurnRadarRightRadians(ScanAngleRange);
                    else
                        SetTurnRadarRightRadians(-ScanAngleRange);
                }
            }
        }

        /// <summary>
        /// Every scan is handed to the tracker; gun and movement only see enemies through it.
        /// </summary>
        public override void OnScannedRobot(ScannedRobotEvent evnt)
        {
            m_tracker.AddTrackingInfo(this, evnt);
        }

        /// <summary>
        /// Dropping a dead robot keeps the gun from choosing it and movement from being pushed by
        /// it.
        /// </summary>
        public override void OnRobotDeath(RobotDeathEvent evnt)
        {
            m_tracker.DeleteTrackingInfo(evnt.Name);
        }

        /// <summary>
        /// Records where the bullet was so movement can steer away from that spot for a while.
        /// </summary>
        public override void OnHitByBullet(HitByBulletEvent evnt)
        {
            m_moveManager.AddHitByBulletInfo(evnt);
        }

        public override void OnPaint(IGraphics graphics)
        {
            PointF pointGun = new PointF((float)X, (float)Y);

            Pen pen = new Pen(Color.Red);
            Pen pen2 = new Pen(Color.Blue);
            Pen pen3 = new Pen(Color.Yellow);

            // Red line from the robot toward the gun's target angle, 1000 units long. X uses sine
            // and Y cosine because Robocode headings start at north and run clockwise.
            graphics.DrawLine(pen, pointGun, new PointF(pointGun.X + (float)(1000 * Math.Sin(m_gunManager.GunTargetAngle)), pointGun.Y + (float)(1000 * Math.Cos(m_gunManager.GunTargetAngle))));

            Pen forcePen = new Pen(Color.Cyan);

            // Draw own force
            Vector forceOnRobot = new Vector(m_moveManager.forceOnRobot.X, m_moveManager.forceOnRobot.Y);
            // The force is normalized and then scaled to 50 pixels, so only its direction is
            // shown.
            forceOnRobot.Normalize();
            forceOnRobot *= 50f;

            graphics.DrawLine(forcePen, pointGun, new PointF(pointGun.X + forceOnRobot.X, pointGun.Y + forceOnRobot.Y));

            // Each wave as a circle around the point it started from, each predicted cell as a square.
            foreach (Wave wave in m_gunManager.Waves)
            {
                float radius = (float)wave.Distance;
                graphics.DrawEllipse(pen2, wave.GunPosition.X - radius, wave.GunPosition.Y - radius, 2 * radius, 2 * radius);
            }
            foreach (PointF location in m_brain.PredictedLocations)
            {
                graphics.DrawRectangle(pen3, location.X, location.Y, Brain.CellSize, Brain.CellSize);
            }

            pen.Dispose();
            pen2.Dispose();
            pen3.Dispose();
            forcePen.Dispose();
        }
    }
}
