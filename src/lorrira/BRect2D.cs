/*
 * Grows a rectangle point by point. The first AddPoint sets both corners, because the fields start
 * at 0 and comparing against them would pull (0,0) into the box; each later point only widens it.
 * Adding (2,5) then (-1,3) gives LL (-1,3) and UR (2,5). The + operator returns a new rectangle
 * and leaves both operands as they are.
 */
using System;

namespace lorrira
{
    /// <summary>
    /// A bounding rectangle. A new one is empty, and an empty rectangle adds nothing to a union.
    /// </summary>
    public class BRect2D
    {
        private bool m_Empty = true;
        private double m_MinX;
        private double m_MinY;
        private double m_MaxX;
        private double m_MaxY;

        public bool IsEmpty()
        {
            return m_Empty;
        }

        public Point2D LL()
        {
            // On an empty rectangle this gives (0,0), so check IsEmpty first.
            return new Point2D(m_MinX, m_MinY);
        }

        public Point2D UR()
        {
            return new Point2D(m_MaxX, m_MaxY);
        }

        public void AddPoint(Point2D dp)
        {
            if (m_Empty)
            {
                m_MinX = m_MaxX = dp.x;
                m_MinY = m_MaxY = dp.y;
                m_Empty = false;
                return;
            }
            m_MinX = Math.Min(m_MinX, dp.x);
            m_MinY = Math.Min(m_MinY, dp.y);
            m_MaxX = Math.Max(m_MaxX, dp.x);
            m_MaxY = Math.Max(m_MaxY, dp.y);
        }

        public static BRect2D operator +(BRect2D r1, BRect2D r2)
        {
            BRect2D r = new BRect2D();
            foreach (BRect2D src in new BRect2D[] { r1, r2 })
            {
                if (!src.m_Empty)
                {
                    r.AddPoint(src.LL());
                    r.AddPoint(src.UR());
                }
            }
            return r;
        }
    }
}
