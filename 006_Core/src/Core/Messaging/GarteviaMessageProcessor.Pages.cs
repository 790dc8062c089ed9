using System;
using System.Collections.Generic;

namespace Core.Messaging
{
    public partial class GarteviaMessageProcessor
    {
        static readonly Dictionary<string, List<Action>> _PageSawObjActions = new Dictionary<string, List<Action>>();

        /// <summary>
        /// The action runs once an object is recorded on the page
        /// (YeouijuStorageContext.MessagingContext.AddObjToPage).
        /// </summary>
        public void AddPageSawObjTrigger(string page, Action action)
        {
            lock (_PageSawObjActions)
            {
                List<Action> actions;
                if (!_PageSawObjActions.TryGetValue(page, out actions))
                    _PageSawObjActions[page] = actions = new List<Action>();
                actions.Add(action);
            }
        }

        /// <summary>
        /// Runs, once, the actions waiting for an object on the page.
        /// </summary>
        public static void SawObjOnPage(string page)
        {
            List<Action> actions;
            lock (_PageSawObjActions)
            {
                if (!_PageSawObjActions.TryGetValue(page, out actions))
                    return;
                _PageSawObjActions.Remove(page);
            }
            foreach (var action in actions)
                action();
        }
    }
}
