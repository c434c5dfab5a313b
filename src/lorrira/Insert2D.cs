/*
 * An insert names a block definition and places it at point 0 with an angle in radians and two
 * scales. GetBounds builds a matrix that moves the definition's base point to the origin, scales,
 * turns, and then moves to the insertion point. It passes the four corners of each definition
 * entity's bounds through that matrix, so a turned box still encloses the entity. Nested inserts
 * go through the same call on each entity.
 */
namespace lorrira
{
    /// <summary>
    /// Kind 14: a block definition placed at point 0, turned and scaled.
    /// </summary>
    public class Insert2D : Entity
    {
        private string m_Name = "";
        private double m_Angle = 0.0;
        private double m_ScaleX = 1.0;
        private double m_ScaleY = 1.0;

        public Insert2D() : base(14, 1)
        {
        }

        public void SetName(string name)
        {
            m_Name = name;
        }

        public string GetName()
        {
            return m_Name;
        }

        public void SetAngle(double angle)
        {
            m_Angle = angle;
        }

        public double GetAngle()
        {
            return m_Angle;
        }

        public void SetScaleX(double scaleX)
        {
            m_ScaleX = scaleX;
        }

        public double GetScaleX()
        {
            return m_ScaleX;
        }

        public void SetScaleY(double scaleY)
        {
            m_ScaleY = scaleY;
        }

        public double GetScaleY()
        {
            return m_ScaleY;
        }

        /// <summary>
        /// The bounds of the definition's entities, placed as the insert places them about the
        /// definition's base point; the insertion point alone when the definition is missing.
        /// </summary>
        public override BRect2D GetBounds(ref DBase DB)
        {
            BRect2D br = base.GetBounds(ref DB);
            EntList EL;
            // Used only after GetDef has found the definition.
            int nDef = DB.m_SymDefs.IndexOf(m_Name);
            if (!IsValid() || !DB.m_SymDefs.GetDef(out EL, m_Name))
            {
                return br;
            }
            Point2D dpBase = DB.m_SymDefs.GetBasePoint(nDef);
            Matrix m = new Matrix();
            // The Concat calls apply in order. With base (1,1), scale 2, angle pi/2 and insertion
            // (10,0), definition point (2,1) goes to (1,0), then (2,0), then (0,2), and ends at
            // (10,2).
            m.ConcatTranslation(new Point2D(-dpBase.x, -dpBase.y));
            m.ConcatScale(m_ScaleX, m_ScaleY);
            m.ConcatRotation(m_Angle);
            m.ConcatTranslation(m_Points[0]);

            BRect2D brDef = new BRect2D();
            for (int i = 0; i < EL.Count; i++)
            {
                BRect2D brEnt = EL[i].GetBounds(ref DB);
                if (!brEnt.IsEmpty())
                {
                    Point2D ll = brEnt.LL(), ur = brEnt.UR();
                    brDef.AddPoint(m.Transform(ll));
                    brDef.AddPoint(m.Transform(ur));
                    brDef.AddPoint(m.Transform(new Point2D(ll.x, ur.y)));
                    brDef.AddPoint(m.Transform(new Point2D(ur.x, ll.y)));
                }
            }
            // When no definition entity has bounds, only the insertion point's rectangle is
            // returned.
            return brDef.IsEmpty() ? br : brDef;
        }
    }
}
