using Teigha.Colors;

namespace lorrira
{
    public class PenMgr
    {
        /// <summary>
        /// The entity's true colour when it uses one, else the AutoCAD Color Index colour of its
        /// index (0 black).
        /// </summary>
        public System.Drawing.Color GetColor(ref Entity pE)
        {
            if (pE.GetUseRGB())
            {
                return pE.GetRGB();
            }
            return Teigha.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)pE.GetColor()).ColorValue;
        }
    }
}
