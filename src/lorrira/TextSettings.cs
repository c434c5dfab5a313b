/*
 * A text's height and angle in radians, written directly by Text2D.
 */
namespace lorrira
{
    public class TextSettings
    {
        public double m_Height = 0.0;
        // radians
        public double m_Angle = 0.0;
    }
}
