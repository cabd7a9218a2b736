// Namespaces of the game's own that using lines name and that hold none of the types in this tree.
namespace Store
{
	public static class StoreNamespace
	{
	}
}

namespace TELRELOR.BonusGame
{
	public static class BonusGameNamespace
	{
	}
}
