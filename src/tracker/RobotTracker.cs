/*
 * Keeps one robot's snapshot history in time order. The constructor seeds the history with a first
 * snapshot, so LastPosition has a value from the start.
 */
using System.Drawing;
using System.Collections.Generic;
using Robocode;

namespace RalvaTo.tracker
{
    class RobotTracker
    {
        private string m_strName;
        private List<RobotInfo> m_tracking;
        const long RefreshRate = 10;

        public RobotTracker(string name, RobotInfo info)
        {
            m_strName = name;
            m_tracking = new List<RobotInfo>();
            m_tracking.Add(info);
        }

        public string Name { get { return m_strName; } }

        public IList<RobotInfo> Tracking { get { return m_tracking; } }

        public RobotInfo LastPosition { get { return m_tracking[m_tracking.Count - 1]; } }

        public void AddTracking(PointF location, ScannedRobotEvent evt)
        {
            // Scans closer than ten ticks to the last stored one are dropped: after a snapshot at
            // tick 18, a scan at 25 is ignored and one at 28 is stored.
            if (evt.Time - m_tracking[m_tracking.Count - 1].Time < RefreshRate)
                return;

            RobotInfo info = new RobotInfo(evt.Time, location, evt.Energy, evt.HeadingRadians, evt.Velocity);
            m_tracking.Add(info);
        }
    }
}
