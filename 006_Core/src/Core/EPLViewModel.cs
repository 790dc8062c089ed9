/*
 * Holds the localized text for a score-prediction contest prompt, and the event types that report
 * whether the user chose to join. Each static property calls Catalog.GetString on every read
 * instead of storing the result, so the text always comes from the catalog active at that moment.
 * The nested EPLEventArgs carries one join flag to EPLHandler subscribers.
 */
using System;
using Vernacular;

namespace Core
{
	public class EPLViewModel
	{
		public static string LocalizedMaybeLater { get { return Catalog.GetString("Maybe later", "http://translations.example/translation/EPL/EPL_page_1.png"); } }

		public static string LocalizedJoinNow { get { return Catalog.GetString("Join now!", "http://translations.example/translation/EPL/EPL_page_1.png"); } }

		public static string LocalizedIntro { get { return Catalog.GetString("English Premier League score prediction contest to win JERSEYS!", "http://translations.example/translation/EPL/EPL_page_1.png"); } }

		public static string LocalizedConnectToOmlet { get { return Catalog.GetString("Connect and Compete on", "http://translations.example/translation/EPL/EPL_page_1.png"); } }

		public static string LocalizedClickTheApp { get { return Catalog.GetString("CLICK THE APP", "http://translations.example/translation/EPL/EPL_page_2.png"); } }

		public static string LocalizedFindApp { get { return Catalog.GetString("Open the drawer in the chatroom, and find the “EPL” app.", "http://translations.example/translation/EPL/EPL_page_2.png"); } }

		public static string LocalizedPredictTitle { get { return Catalog.GetString("PREDICT SCORES EACH WEEK", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		public static string LocalizedPredictDescription { get { return Catalog.GetString("Top total scores go into a weekly Global Pick'em Lottery", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		public static string LocalizedRulesTitle { get { return Catalog.GetString("Rules of the competition:", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		/// <summary>
		/// The four rule strings run from the fullest correct prediction (winning team and both
		/// scores) down to a single correct score.
		/// </summary>
		public static string LocalizedRule1 { get { return Catalog.GetString("Correct winning team, correct scores.", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		public static string LocalizedRule2 { get { return Catalog.GetString("Correct winning team with one correct score.", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		public static string LocalizedRule3 { get { return Catalog.GetString("Correct winning team only.", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		public static string LocalizedRule4 { get { return Catalog.GetString("One correct score.", "http://translations.example/translation/EPL/EPL_page_3.png"); } }

		/// <summary>
		/// Handlers receive the sender as a plain object and must cast it themselves; the choice is
		/// carried in args.
		/// </summary>
		public delegate void EPLHandler(object o, EPLEventArgs args);


		public class EPLEventArgs : EventArgs
		{
    		private bool isGoingToJoin;
 
    		public EPLEventArgs(bool IsGoingToJoin)
    		{
        		isGoingToJoin = IsGoingToJoin;
    		}
 
    		public bool IsGoingToJoin{
        		get { return this.isGoingToJoin;}
        		// Because this setter is public, one handler can change the flag before later
        		// handlers of the same event read it.
        		set {this.isGoingToJoin = value;}
    		}
		}
	}
}
