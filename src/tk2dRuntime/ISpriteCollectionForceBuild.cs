/*
 * Declares a check for whether a given sprite collection is used, and a forced rebuild.
 */
using UnityEngine;

namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {	
		bool UsesSpriteCollection(tk2d.tk2dSpriteCollectionData spriteCollection);
        void ForceBuild();
	}
}
