/*
 * Base of every entity kind here: a subclass fixes its kind number and point count through the
 * constructor. The points start null until SetPoint fills them, which IsValid checks. Layer,
 * colour, width, linetype and xdata are plain stored values. GetBounds and GeneratePoints by
 * default use only the points that are set, and subclasses widen GetBounds from those.
 */
using System;

namespace lorrira
{
    /// <summary>
    /// A drawing entity: its kind, its defining points, layer, colour (an index or a true colour)
    /// and the values read from xdata.
    /// </summary>
    public abstract class Entity
    {
        // a polyline; none of the entity classes here has this kind
        public const int POLY = 4;

        protected Point2D[] m_Points;
        private int m_Kind;
        private int m_Layer = 0;
        private int m_Color = 0;
        /// <summary>
        /// Used in place of m_Color only when m_UseRGB is set; PenMgr picks between the two.
        /// </summary>
        private System.Drawing.Color m_RGB = System.Drawing.Color.FromArgb(0, 0, 0);
        private bool m_UseRGB = false;
        private int m_Width = 0;
        private int m_LType = 0;
        private int[] m_XData = new int[0];

        protected Entity(int nKind, int nPoints)
        {
            m_Kind = nKind;
            // All slots start null, so a new entity is not valid until every point is set.
            m_Points = new Point2D[nPoints];
        }

        public int GetKind()
        {
            return m_Kind;
        }

        public void SetPoint(int index, Point2D dp)
        {
            if (index >= m_Points.Length)
            {
                // Growing leaves skipped slots null, so setting point 5 of a two-point line makes
                // IsValid false until points 2 to 4 are set too.
                Array.Resize(ref m_Points, index + 1);
            }
            // The point is copied, so later changes to the caller's object do not reach the
            // entity.
            m_Points[index] = new Point2D(dp);
        }

        public Point2D GetPoint(int index)
        {
            // Returns the stored object itself, so changing its x or y changes the entity; an
            // index at or past the point count throws.
            return m_Points[index];
        }

        public void ReversePoints()
        {
            // Reverses the whole array, unset slots too. For an arc this swaps start and end, so
            // GetArcData then gives the opposite sweep.
            Array.Reverse(m_Points);
        }

        public void SetLayer(int layer)
        {
            m_Layer = layer;
        }

        public int GetLayer()
        {
            return m_Layer;
        }

        public void SetColor(int index)
        {
            m_Color = index;
        }

        public int GetColor()
        {
            return m_Color;
        }

        public void SetRGB(int r, int g, int b)
        {
            m_RGB = System.Drawing.Color.FromArgb(r, g, b);
        }

        public System.Drawing.Color GetRGB()
        {
            return m_RGB;
        }

        public void SetUseRGB(bool useRGB)
        {
            m_UseRGB = useRGB;
        }

        public bool GetUseRGB()
        {
            return m_UseRGB;
        }

        public void SetWidth(int width)
        {
            m_Width = width;
        }

        public int GetWidth()
        {
            return m_Width;
        }

        public void SetLType(int lType)
        {
            m_LType = lType;
        }

        public int GetLType()
        {
            return m_LType;
        }

        public void SetXData(int slot, int value)
        {
            if (slot >= m_XData.Length)
            {
                // New slots read as 0; GetXData past the last slot set throws
                // IndexOutOfRangeException.
                Array.Resize(ref m_XData, slot + 1);
            }
            m_XData[slot] = value;
        }

        public int GetXData(int slot)
        {
            return m_XData[slot];
        }

        /// <summary>
        /// True when every point this kind needs has been set.
        /// </summary>
        public bool IsValid()
        {
            return Array.TrueForAll(m_Points, dp => dp != null);
        }

        public virtual BRect2D GetBounds(ref DBase DB)
        {
            BRect2D br = new BRect2D();
            foreach (Point2D dp in m_Points)
            {
                if (dp != null)
                {
                    br.AddPoint(dp);
                }
            }
            return br;
        }

        public void ApplyMatrix(Matrix m)
        {
            for (int i = 0; i < m_Points.Length; i++)
            {
                if (m_Points[i] != null)
                {
                    // Only the points change, each to a new transformed object; values such as an
                    // insert's angle and scales or a text's height stay as they are.
                    m_Points[i] = m.Transform(m_Points[i]);
                }
            }
        }

        /// <summary>
        /// Points along the entity, step apart where the kind is a curve; here, its own points.
        /// </summary>
        public virtual Point2DArray GeneratePoints(ref DBase DB, double step)
        {
            // The step is not used here; the list holds the entity's own point objects, not
            // copies.
            Point2DArray dptList = new Point2DArray();
            foreach (Point2D dp in m_Points)
            {
                if (dp != null)
                {
                    dptList.Add(dp);
                }
            }
            return dptList;
        }
    }
}
