// Stand-in for the tank-battle engine's painting interface, rules and angle helpers.
using System;
using System.Drawing;

namespace Robocode
{
    public interface IGraphics
    {
        void DrawLine(Pen pen, PointF point1, PointF point2);
        void DrawEllipse(Pen pen, float x, float y, float width, float height);
        void DrawRectangle(Pen pen, float x, float y, float width, float height);
    }

    public static class Rules
    {
        public const double MAX_VELOCITY = 8;
    }
}

namespace Robocode.Util
{
    public static class Utils
    {
        /// <summary>The same angle in [-pi, pi).</summary>
        public static double NormalRelativeAngle(double angle)
        {
            double absolute = NormalAbsoluteAngle(angle);
            return absolute >= Math.PI ? absolute - 2 * Math.PI : absolute;
        }

        /// <summary>The same angle in [0, 2pi).</summary>
        public static double NormalAbsoluteAngle(double angle)
        {
            double result = angle % (2 * Math.PI);
            if (result < 0)
                result += 2 * Math.PI;
            // A tiny negative remainder can round up to exactly 2pi.
            return result >= 2 * Math.PI ? 0 : result;
        }
    }
}
