namespace lorrira
{
    /// <summary>
    /// Kind 1: a line from point 0 to point 1.
    /// </summary>
    public class Line2D : Entity
    {
        public Line2D() : base(1, 2)
        {
        }
    }
}
