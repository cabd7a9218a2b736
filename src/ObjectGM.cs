using SolvoTix;

namespace TELRELOR
{
    /// <summary>
    /// Plain object with the game manager at hand as gm.
    /// </summary>
    public class ObjectGM
    {
        protected GameManager gm
        {
            get
            {
                return CSingleton<GameManager>.Instance;
            }
        }
    }
}
