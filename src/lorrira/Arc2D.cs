using System;

namespace lorrira
{
    /// <summary>
    /// Kind 8: an arc from point 0 through point 1 to point 2.
    /// </summary>
    public class Arc2D : Entity
    {
        public Arc2D() : base(8, 3)
        {
        }

        // an angle brought into [0, 2 pi)
        private static double Normalize(double angle)
        {
            angle = angle % (2.0 * Math.PI);
            return (angle < 0.0) ? angle + 2.0 * Math.PI : angle;
        }

        /// <summary>
        /// The circle through the three points, the angle of point 0 (radians) and the signed sweep
        /// from point 0 through point 1 to point 2, positive counter-clockwise. False when the points
        /// are collinear or coincide.
        /// </summary>
        public bool GetArcData(out Point2D center, out double radius, out double startAng, out double angExtent)
        {
            center = null;
            radius = 0.0;
            startAng = 0.0;
            angExtent = 0.0;
            if (!IsValid())
            {
                return false;
            }
            Point2D a = m_Points[0], b = m_Points[1], c = m_Points[2];
            double d = 2.0 * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (Math.Abs(d) < 1e-12)
            {
                return false;
            }
            double a2 = a.x * a.x + a.y * a.y, b2 = b.x * b.x + b.y * b.y, c2 = c.x * c.x + c.y * c.y;
            center = new Point2D((a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                                 (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d);
            radius = Math2D.Dist(center, a);
            startAng = Math.Atan2(a.y - center.y, a.x - center.x);
            double toMid = Normalize(Math.Atan2(b.y - center.y, b.x - center.x) - startAng);
            double toEnd = Normalize(Math.Atan2(c.y - center.y, c.x - center.x) - startAng);
            // counter-clockwise when point 1 comes before point 2 going that way, else clockwise
            angExtent = (toMid <= toEnd) ? toEnd : toEnd - 2.0 * Math.PI;
            return true;
        }

        /// <summary>
        /// The ends and each axis-extreme point that the sweep passes.
        /// </summary>
        public override BRect2D GetBounds(ref DBase DB)
        {
            BRect2D br = base.GetBounds(ref DB);
            Point2D center;
            double radius, startAng, angExtent;
            if (GetArcData(out center, out radius, out startAng, out angExtent))
            {
                for (int i = 0; i < 4; i++)
                {
                    double axis = i * 0.5 * Math.PI;
                    double passed = (angExtent >= 0.0) ? Normalize(axis - startAng) : Normalize(startAng - axis);
                    if (passed <= Math.Abs(angExtent))
                    {
                        br.AddPoint(Math2D.PolarPoint(center, radius, axis));
                    }
                }
            }
            return br;
        }
    }
}
