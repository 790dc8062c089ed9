/*
 * Object carrying profile details as an LDProfileDetails value.
 */
using Gartevia;

namespace Core.Model
{
	public interface IProfileObj : IObj
	{
		LDProfileDetails ProfileDetails { get; set; }
	}
}
