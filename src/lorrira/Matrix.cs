using System;

namespace lorrira
{
    /// <summary>
    /// A 2D affine transform, identity when new: x' = a x + c y + e, y' = b x + d y + f. Each
    /// Concat call applies its transform after the ones already held.
    /// </summary>
    public class Matrix
    {
        private double m_A = 1.0;
        private double m_B = 0.0;
        private double m_C = 0.0;
        private double m_D = 1.0;
        private double m_E = 0.0;
        private double m_F = 0.0;

        public void ConcatTranslation(Point2D dp)
        {
            m_E += dp.x;
            m_F += dp.y;
        }

        public void ConcatScale(double sx, double sy)
        {
            m_A *= sx;
            m_C *= sx;
            m_E *= sx;
            m_B *= sy;
            m_D *= sy;
            m_F *= sy;
        }

        public void ConcatRotation(double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double a = m_A, b = m_B, c = m_C, d = m_D, e = m_E, f = m_F;
            m_A = cos * a - sin * b;
            m_B = sin * a + cos * b;
            m_C = cos * c - sin * d;
            m_D = sin * c + cos * d;
            m_E = cos * e - sin * f;
            m_F = sin * e + cos * f;
        }

        public Point2D Transform(Point2D dp)
        {
            return new Point2D(m_A * dp.x + m_C * dp.y + m_E, m_B * dp.x + m_D * dp.y + m_F);
        }
    }
}
