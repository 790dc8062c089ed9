/*
 * Object whose only extra member is a store item identifier of type LDItemId.
 */
using Core.Messaging;
using Gartevia;

namespace Core.Model
{
	public interface IStoreItemIdObj : IObj
	{	
		LDItemId ItemId { get; set; }
	}
}
