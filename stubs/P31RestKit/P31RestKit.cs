// Stand-in for Prime31's P31RestKit: the namespace is named by using lines only.
namespace P31RestKit
{
	public static class P31RestKitPlaceholder
	{
	}
}
