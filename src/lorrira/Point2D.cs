/*
 * A mutable point with public x and y. The copy constructor gives an independent point, and minus
 * returns a new point of the component differences.
 */
namespace lorrira
{
    public class Point2D
    {
        public double x;
        public double y;

        public Point2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public Point2D(Point2D dp)
        {
            x = dp.x;
            y = dp.y;
        }

        public static Point2D operator -(Point2D a, Point2D b)
        {
            return new Point2D(a.x - b.x, a.y - b.y);
        }
    }
}
