using System.Xml.Linq;

namespace TELRELOR
{
    /// <summary>
    /// How one of a machine's textures (machineUp, machineDown, clutch) moves aside for a bonus
    /// game. A missing offset leaves the window's own position.
    /// </summary>
    public class TextureInfo
    {
        public float? bonusGameTextureOffsetY;
        public int bonusGameClutchDirection = 1;

        public TextureInfo(XElement xel)
        {
            if (xel.Attribute("bonusGameOffsetY") != null)
            {
                bonusGameTextureOffsetY = xel.FloatAttribute("bonusGameOffsetY", 0f);
            }
            bonusGameClutchDirection = xel.IntAttribute("clutchDirection", 1);
        }
    }
}
