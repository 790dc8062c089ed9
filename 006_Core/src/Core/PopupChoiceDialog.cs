using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A titled list of choices, each with the action it runs, that PlatformTasks.PresentPopupAsync
	/// shows.
	/// </summary>
	public class PopupChoiceDialog
	{
		public PopupChoiceDialog(string title, Dictionary<string, Action> actions)
		{
			Title = title;
			Actions = actions;
		}

		public string Title { get; private set; }

		public Dictionary<string, Action> Actions { get; private set; }
	}
}
