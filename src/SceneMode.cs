/*
 * Enumerates two scene modes, level selection at 0 and game at 1.
 */
using Beebyte.Obfuscator;

namespace TELRELOR
{
    public enum SceneMode
    {
        [SkipRename]
        levelSelect,
        [SkipRename]        
        game
    }

  
}
