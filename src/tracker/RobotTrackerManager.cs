/*
 * Keeps one RobotTracker per scanned robot name and turns each scan's bearing and distance into
 * absolute battlefield coordinates. A name's first scan creates its tracker, and later scans go
 * through that tracker's ten-tick filter. Deleting a name drops its whole history.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Robocode;

namespace RalvaTo.tracker
{
    class RobotTrackerManager
    {
        private Dictionary<string, RobotTracker> m_trackingInfo;

        public RobotTrackerManager()
        {
            m_trackingInfo = new Dictionary<string, RobotTracker>();
        }

        public Dictionary<string, RobotTracker> TrackingInfo
        {
            get { return m_trackingInfo; }
        }


        public void AddTrackingInfo(AdvancedRobot robot, ScannedRobotEvent evt)
        {
            // Robocode angles run clockwise from north, so sine gives the x offset and cosine the
            // y offset: a heading of 0 plus a bearing of π/2 at distance 100 lands 100 units east
            // of the robot.
            double bearing = robot.HeadingRadians + evt.BearingRadians;
            PointF location = new PointF((float)(robot.X + evt.Distance * Math.Sin(bearing)),
                                         (float)(robot.Y + evt.Distance * Math.Cos(bearing)));
            if (m_trackingInfo.ContainsKey(evt.Name))
            {
                m_trackingInfo[evt.Name].AddTracking(location, evt);
            }
            else
            {
                m_trackingInfo.Add(evt.Name, new RobotTracker(evt.Name, new RobotInfo(evt.Time, location, evt.Energy, evt.HeadingRadians, evt.Velocity)));
            }
        }

        public void DeleteTrackingInfo(string robotName)
        {
            m_trackingInfo.Remove(robotName);
        }
    }
}
