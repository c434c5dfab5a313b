/*
 * An ordered, growable list of points. Add keeps the reference without copying, and the indexer
 * throws outside 0 to GetCount-1.
 */
using System.Collections.Generic;

namespace lorrira
{
    public class Point2DArray
    {
        private List<Point2D> m_Points = new List<Point2D>();

        public Point2D this[int index]
        {
            get { return m_Points[index]; }
        }

        public int GetCount()
        {
            return m_Points.Count;
        }

        public void Add(Point2D dp)
        {
            m_Points.Add(dp);
        }
    }
}
