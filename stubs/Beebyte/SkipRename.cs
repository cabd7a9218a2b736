// Stand-in for Beebyte Obfuscator's attribute: marks a name to keep; nothing is obfuscated here.
using System;

namespace Beebyte.Obfuscator
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	public sealed class SkipRenameAttribute : Attribute
	{
	}
}
