// Stand-in for 2D Toolkit (tk2d): the tile map's namespace, which a game file names in a using.
// The game draws no tile map; this one type only makes the namespace exist.
namespace tk2dRuntime.TileMap
{
	public static class TileMapNamespace
	{
	}
}
