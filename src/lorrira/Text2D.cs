namespace lorrira
{
    /// <summary>
    /// Kind 7: a line of text inserted at point 0.
    /// </summary>
    public class Text2D : Entity
    {
        private string m_Text = "";
        private TextSettings m_Settings = new TextSettings();

        public Text2D() : base(7, 1)
        {
        }

        public void SetText(string text)
        {
            m_Text = text;
        }

        public string GetText()
        {
            return m_Text;
        }

        public void SetHeight(double height)
        {
            m_Settings.m_Height = height;
        }

        public void SetAngle(double angle)
        {
            m_Settings.m_Angle = angle;
        }

        public TextSettings GetTextSettings()
        {
            return m_Settings;
        }

        /// <summary>
        /// The insertion point and the point the text's height above it, turned by its angle.
        /// </summary>
        public override BRect2D GetBounds(ref DBase DB)
        {
            BRect2D br = base.GetBounds(ref DB);
            if (IsValid())
            {
                br.AddPoint(Math2D.PolarPoint(m_Points[0], m_Settings.m_Height, m_Settings.m_Angle + Math2D.DegToRad(90.0)));
            }
            return br;
        }
    }
}
