/*
 * Scores candidate targets. TargetInfo captures a tracked robot's squared distance, bearing,
 * bearing relative to the gun and energy at construction, and AngleTargetStrategy orders them by a
 * weight where smaller is better.
 */
using System;
using System.Collections.Generic;
using RalvaTo.tracker;
using RalvaTo.utils;

namespace RalvaTo.gun
{
    class TargetInfo
    {
        string m_strName;
        float m_fSquaredDistance;
        float m_fAngle;
        float m_fDeltaAngle;
        float m_fEnergy;

        public TargetInfo(string strName, RobotInfo targetPosition, float robotX, float robotY, float gunHeading)
        {
            m_strName = strName;
            Vector distanceVect = new Vector(targetPosition.Location.X - robotX, targetPosition.Location.Y - robotY);
            m_fSquaredDistance = distanceVect.SquaredLength();

            m_fAngle = (float)distanceVect.Angle();
            // Signed turn the gun would need to face this robot, normalized to [-π, π).
            m_fDeltaAngle = (float)Robocode.Util.Utils.NormalRelativeAngle(m_fAngle - gunHeading);

            m_fEnergy = (float)targetPosition.Energy;
        }

        public string Name { get { return m_strName; } }
        public float Angle { get { return m_fAngle; } }
        public float DeltaAngle { get { return m_fDeltaAngle; } }
        public float SquaredDistance { get { return m_fSquaredDistance; } }
        public float Energy { get { return m_fEnergy; } }
    }

    class AngleTargetStrategy : IComparer<TargetInfo>
    {
        public int Compare(TargetInfo x, TargetInfo y)
        {
            float wx = GetWeight(x);
            float wy = GetWeight(y);
            if (wx < wy)
                return -1;
            if (wx > wy)
                return 1;
            return 0;
        }

        /// <summary>
        /// Lower weight wins: a small gun turn, low energy and a short distance. For example, a
        /// turn of 0.5, energy 100 and distance 200 give 0.5 + 0.5 × (100 + 40000/100) = 250.5, so
        /// distance usually outweighs the turn.
        /// </summary>
        float GetWeight(TargetInfo info)
        {
            return (float)(Math.Abs(info.DeltaAngle) + 0.5 * (info.Energy + info.SquaredDistance / 100));
        }
    }
}
