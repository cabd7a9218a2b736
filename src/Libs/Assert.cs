/*
 * Exposes the SolvoTix CAssert checks under the name Libs.Assert, adding nothing.
 */
namespace Libs
{
	public class Assert : SolvoTix.CAssert
	{
	}
}
