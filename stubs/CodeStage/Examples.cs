// Stand-in for CodeStage Anti-Cheat's examples namespace: named by a using line only.
namespace CodeStage.AntiCheat.Examples
{
	public static class ExamplesPlaceholder
	{
	}
}
