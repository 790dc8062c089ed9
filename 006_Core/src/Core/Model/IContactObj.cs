/*
 * Object that does not extend IRenderableObj and carries LDContactDetails.
 */
using Core.Messaging;
using Gartevia;

namespace Core.Model
{
	public interface IContactObj : IObj
	{
		LDContactDetails Details { get; set; }
	}
}
