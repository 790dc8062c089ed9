/*
 * Marker attribute with no members, allowed only on methods.
 */
using System;

namespace Core.Html
{
	[AttributeUsage(AttributeTargets.Method)]
	public class DdxBridgedAttribute : Attribute {
	}
}
