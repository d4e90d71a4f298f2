// Stand-in for the tank-battle engine's events: only the members that BubbleBee reads.
namespace Robocode
{
    public class Event
    {
        public long Time { get; internal set; }
    }

    public class ScannedRobotEvent : Event
    {
        public string Name { get; internal set; }
        public double Energy { get; internal set; }
        /// <summary>Relative to the scanning robot's body heading.</summary>
        public double BearingRadians { get; internal set; }
        public double Distance { get; internal set; }
        public double HeadingRadians { get; internal set; }
        public double Velocity { get; internal set; }
    }

    public class RobotDeathEvent : Event
    {
        public string Name { get; internal set; }
    }

    public class HitByBulletEvent : Event
    {
        public Bullet Bullet { get; internal set; }
    }

    public class Bullet
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
    }
}
