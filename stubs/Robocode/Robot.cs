// Stand-in for the tank-battle engine's robot API: only the members that BubbleBee calls. Battle sets the state.
using System;
using System.Drawing;
using System.IO;

namespace Robocode
{
    public class Robot
    {
        internal Battle m_battle;

        public double BattleFieldWidth { get; internal set; }
        public double BattleFieldHeight { get; internal set; }
        public long Time { get; internal set; }
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public TextWriter Out { get { return Console.Out; } }
        public bool IsAdjustGunForRobotTurn { get; set; }
        internal Color BodyColor { get; private set; } = Color.White;

        public void SetColors(Color bodyColor, Color gunColor, Color radarColor, Color bulletColor, Color scanArcColor)
        {
            // Only the body colour shows, where the battle marks the tank.
            BodyColor = bodyColor;
        }

        /// <summary>
        /// Ends the robot's turn: returns once the battle has played it, or ends Run() after the last one.
        /// </summary>
        public void Scan()
        {
            m_battle.PlayTurn();
        }

        public virtual void Run() { }
        public virtual void OnScannedRobot(ScannedRobotEvent evnt) { }
        public virtual void OnRobotDeath(RobotDeathEvent evnt) { }
        public virtual void OnHitByBullet(HitByBulletEvent evnt) { }
        public virtual void OnPaint(IGraphics graphics) { }
    }

    public class AdvancedRobot : Robot
    {
        double m_maxVelocity = Rules.MAX_VELOCITY;

        public double HeadingRadians { get; internal set; }
        public double GunHeadingRadians { get; internal set; }
        public double RadarHeadingRadians { get; internal set; }
        internal double Velocity { get; set; }

        // What is left of the commands set; the battle carries them out over the turns.
        internal double DistanceRemaining { get; set; }
        internal double TurnRemaining { get; set; }
        internal double GunTurnRemaining { get; set; }
        internal double RadarTurnRemaining { get; set; }
        internal double FirePower { get; set; }

        public double MaxVelocity
        {
            get { return m_maxVelocity; }
            set { m_maxVelocity = Math.Max(0, Math.Min(Rules.MAX_VELOCITY, value)); }
        }

        public void SetAhead(double distance) { DistanceRemaining = distance; }
        public void SetTurnRightRadians(double radians) { TurnRemaining = radians; }
        public void SetTurnGunRightRadians(double radians) { GunTurnRemaining = radians; }
        public void SetTurnRadarRightRadians(double radians) { RadarTurnRemaining = radians; }
        public void SetFire(double power) { FirePower = power; }
    }
}
