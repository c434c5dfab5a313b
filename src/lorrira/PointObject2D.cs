namespace lorrira
{
    /// <summary>
    /// Kind 2: a point at point 0.
    /// </summary>
    public class PointObject2D : Entity
    {
        public PointObject2D() : base(2, 1)
        {
        }
    }
}
