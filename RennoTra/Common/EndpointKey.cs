/*
 * Holds the default API base address as a compile-time string constant.
 */
namespace RennoTra.Common
{
	public struct EndpointKey
	{
		public const string DEFAULT = "http://movies-api.example";
	}
}
