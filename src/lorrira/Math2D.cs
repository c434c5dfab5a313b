using System;

namespace lorrira
{
    public class Math2D
    {
        public static double DegToRad(double degAng)
        {
            return degAng * Math.PI / 180.0;
        }

        public static double RadToDeg(double radAng)
        {
            return radAng * 180.0 / Math.PI;
        }

        public static double Dist(Point2D a, Point2D b)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The point dist from dpFrom at angle (radians, counter-clockwise from the X axis).
        /// </summary>
        public static Point2D PolarPoint(Point2D dpFrom, double dist, double angle)
        {
            return new Point2D(dpFrom.x + dist * Math.Cos(angle), dpFrom.y + dist * Math.Sin(angle));
        }

        /// <summary>
        /// The point dist from dpFrom in the direction of dpToward, turned by angle (radians).
        /// </summary>
        public static Point2D PolarPointFromBacksight(Point2D dpFrom, Point2D dpToward, double dist, double angle)
        {
            double backsight = Math.Atan2(dpToward.y - dpFrom.y, dpToward.x - dpFrom.x);
            return PolarPoint(dpFrom, dist, backsight + angle);
        }
    }
}
