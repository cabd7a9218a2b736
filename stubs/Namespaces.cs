// Stand-ins for libraries whose namespaces are named by using lines only: no type of theirs is
// used, so each holds one placeholder.
namespace Lean
{
	public static class LeanPlaceholder
	{
	}
}

namespace ModUI
{
	public static class ModUIPlaceholder
	{
	}
}

namespace SWS
{
	public static class SWSPlaceholder
	{
	}
}

namespace MiniJSON
{
	public static class MiniJSONPlaceholder
	{
	}
}

namespace Generation.Manager
{
	public static class GenerationManagerPlaceholder
	{
	}
}

namespace GameDataEditor
{
	public static class GameDataEditorPlaceholder
	{
	}
}

namespace DG.Tweening
{
	public static class DOTweenPlaceholder
	{
	}
}

namespace CielaSpike
{
	public static class CielaSpikePlaceholder
	{
	}
}
