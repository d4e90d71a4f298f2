/*
 * A mutable 2D vector wrapping a PointF, with length, normalization, scaling, addition and a
 * Robocode-style angle. The two-point constructor points from the first point to the second. The
 * operators build new vectors and leave their operands unchanged, while the X and Y setters and
 * Normalize change the instance itself.
 */
using System;
using System.Drawing;

namespace RalvaTo.utils
{
    class Vector
    {
        private PointF m_vect;

        public Vector()
        {
            m_vect = new PointF();
        }

        public Vector(float x, float y)
        {
            m_vect = new PointF(x, y);
        }

        public Vector(PointF point)
        {
            m_vect = new PointF(point.X, point.Y);
        }

        public Vector(PointF point1, PointF point2)
        {
            m_vect = new PointF(point2.X - point1.X, point2.Y - point1.Y);
        }

        public float X
        {
            get { return m_vect.X; }
            set { m_vect.X = value; }
        }

        public float Y
        {
            get { return m_vect.Y; }
            set { m_vect.Y = value; }
        }

        public float SquaredLength()
        {
            return m_vect.X * m_vect.X + m_vect.Y * m_vect.Y;
        }

        public double Length()
        {
            return Math.Sqrt(SquaredLength());
        }

        public void Normalize()
        {
            // For a zero vector the length is 0, so both components become NaN through float
            // division.
            float len = (float)Math.Sqrt(SquaredLength());
            m_vect.X = m_vect.X / len;
            m_vect.Y = m_vect.Y / len;
        }

        static public Vector operator /(Vector vect, float value)
        {
            return new Vector(vect.X / value, vect.Y / value);
        }

        static public Vector operator *(Vector vect, float value)
        {
            return new Vector(vect.X * value, vect.Y * value);
        }

        static public Vector operator +(Vector vect1, Vector vect2)
        {
            return new Vector(vect1.X + vect2.X, vect1.Y + vect2.Y);
        }

        /// <summary>
        /// Measures the angle clockwise from the positive y axis, as Robocode headings do: (1, 0)
        /// gives π/2 and (0, -1) gives π. NormalRelativeAngle then folds the result into [-π, π),
        /// so (-1, 1) first gets 7π/4 and comes back as -π/4. The zero vector matches no branch and
        /// returns 0.
        /// </summary>
        public double Angle()
        {
            double angle = 0;
            if(m_vect.Y > 0 && m_vect.X >= 0)
            {
                angle = Math.Atan(m_vect.X / m_vect.Y);
            }
            else if(m_vect.Y > 0 && m_vect.X < 0)
            {
                angle = Math.Atan(m_vect.X / m_vect.Y) + 2*Math.PI;
            }
            else if(m_vect.Y < 0)
            {
                angle = Math.Atan(m_vect.X / m_vect.Y) + Math.PI;
            }
            else if(m_vect.Y == 0 && m_vect.X > 0)
            {
                angle = Math.PI / 2;
            }
            else if(m_vect.Y == 0 && m_vect.X < 0)
            {
                angle = 3 * Math.PI / 2;
            }

            return Robocode.Util.Utils.NormalRelativeAngle(angle);
        }
    }
}
