/*
 * Exception whose message is "Command " followed by the given command.
 */
using System;

namespace Core.Html
{
	public class ToUIBeforeAvailableException : Exception {
		public ToUIBeforeAvailableException(string command) : base(string.Format("Command {0}", command)) {}
	}
}
