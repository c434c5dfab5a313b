namespace lorrira
{
    /// <summary>
    /// What typed input held: X alone for a distance, X and Y for a point.
    /// </summary>
    public class PointInfo
    {
        public bool HasX;
        public bool HasY;
        public double X;
        public double Y;
    }
}
