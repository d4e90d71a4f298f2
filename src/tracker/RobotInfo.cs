/*
 * A snapshot of one scanned robot at one tick: time, battlefield location, energy, heading and
 * velocity; its values are set only in the constructor.
 */
using System;
using System.Drawing;

namespace RalvaTo.tracker
{
    class RobotInfo
    {
        public RobotInfo(long time, PointF location, double fEnergy, double fHeading, double fVelocity)
        {
            Time = time;
            Location = location;
            Energy = fEnergy;
            Heading = fHeading;
            Velocity = fVelocity;
            // The speed is kept alongside the signed velocity, which is negative when the robot
            // moves backwards.
            AbsVelocity = Math.Abs(fVelocity);
        }

        public long Time { get; private set; }

        public PointF Location { get; private set; }

        public double Energy { get; private set; }

        public double Heading { get; private set; }

        public double Velocity { get; private set; }

        public double AbsVelocity { get; private set; }
    }
}
