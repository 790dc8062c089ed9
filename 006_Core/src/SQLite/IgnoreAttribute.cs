/*
 * Marker attribute that may be applied only to properties.
 */
using System;
using SQLite;
using Core.Messaging;

namespace SQLite
{
	[AttributeUsage(AttributeTargets.Property)]
	public class IgnoreAttribute : Attribute {}
}
