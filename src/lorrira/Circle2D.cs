namespace lorrira
{
    /// <summary>
    /// Kind 3: a circle with its centre at point 0 and point 1 on its rim.
    /// </summary>
    public class Circle2D : Entity
    {
        public Circle2D() : base(3, 2)
        {
        }

        public override BRect2D GetBounds(ref DBase DB)
        {
            if (!IsValid())
            {
                return base.GetBounds(ref DB);
            }
            double radius = Math2D.Dist(m_Points[0], m_Points[1]);
            BRect2D br = new BRect2D();
            br.AddPoint(new Point2D(m_Points[0].x - radius, m_Points[0].y - radius));
            br.AddPoint(new Point2D(m_Points[0].x + radius, m_Points[0].y + radius));
            return br;
        }
    }
}
