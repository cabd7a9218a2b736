/*
 * Declares the special game kinds, with none at 0. It also declares a struct pairing a sprite name
 * with its scale, vertical position and highlight flag.
 */
namespace TELRELOR
{
    public enum SpecialGameType
    {
        none,
        megaWin,
        megaWinProgress,
        multiply,
        wilds
    }

    public struct SpecialGameSpriteInfo
    {
        public string spriteName;
        public float scale;
        public float yPos;
        public bool highlight;
    }

   
}
