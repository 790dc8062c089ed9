/*
 * Backs the screen for a challenge another gamer has sent. It keeps the challenge and its game id,
 * checks expiry, counts past challenges with an account, and runs the reporting flow. Reporting
 * runs in order ReportGamer, ReportGamerConfirmation, FlagUser: first a reason picker, then a
 * yes/no confirmation, then a block call, a thank-you alert and a callback to the context if it
 * implements IReceivedChallengeHandler. The context is held only through a weak reference, so each
 * dialog uses whatever context is still alive at that moment.
 */
using System;
using System.Threading;
using System.Dynamic;
using Gartevia;
using Core.Model;
using Core.Html;
using Newtonsoft.Json.Linq;
using Vernacular;
using Xamarin.Geolocation;
using Xamarin.Auth;
using Xamarin.Media;
using System.Linq;
using System.Threading.Tasks;

namespace Core
{
	public class ChallengeReceivedViewModel : ViewModel
	{
		Model.GameChallenge _CurrentChallenge;
		LDItemId _GameId;

		/// <summary>
		/// The reference is weak so this view model does not keep its creator alive. The same
		/// target is read as IContextProvider for dialogs and as IReceivedChallengeHandler after a
		/// report.
		/// </summary>
		SafeWeakReference _ContextReference;

		/// <summary>
		/// These untranslated reason codes are sent with a block. Their order must match the
		/// options built in ReportGamer, because the picked index is used on both arrays.
		/// </summary>
		public string[] ReportReason = new string[]{ "Porn", "Scam", "Harassment", "Spam", "Copyright", "Others" };

		public ChallengeReceivedViewModel (IContextProvider context, Core.Model.GameChallenge currentChallenge) {
			_ContextReference = new SafeWeakReference (context);
			_CurrentChallenge = currentChallenge;
			_GameId = currentChallenge.GameId;
		}

		/// <summary>
		/// The property yields null once the target has been collected, or if the target is not an
		/// IContextProvider.
		/// </summary>
		IContextProvider _Context { get { return _ContextReference.Target as IContextProvider; } }

		public void ReportGamer (string account)
		{
			var options = new string[]{ LocalizedReportPorn, LocalizedReportScam, LocalizedReportHarassment, LocalizedReportSpam, LocalizedReportCopyright, LocalizedReportOthers };
			var task = PlatformTasks.OptionsSelection (_Context, LocalizedReportTitle, options, destructiveIndex: null);
			// The continuation runs only when the picker completes normally, so a cancelled or
			// failed selection reports nothing. It resumes on the caller's synchronization
			// context, so ReportGamer must be called from a thread that has one. For example,
			// picking the third entry gives index 2, which maps to "Harassment".
			ExceptionSupport.DieOnException (task.ContinueWith (t => ReportGamerConfirmation (account, ReportReason [t.Result]), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext ()));
		}

		async public void ReportGamerConfirmation(string account, string reason)
		{
			try {
				// Any exception thrown here is caught and dropped, so this async void method does
				// not rethrow into the synchronization context.
				var confirm = await PlatformTasks.ConfirmationDialog(_Context, LocalizedNotice, LocalizedNoticeReport, cancelTitle: Catalog.GetString ("No", "Yes/No"), confirmTitle: Catalog.GetString ("Yes", "Yes/No"));
				if (confirm) {
					FlagUser (account, reason);
				}
			} catch {
			}
		}

		async public void FlagUser(string account, string reason)
		{
			GamesUtil.BlockUser (account, reason);

			// The alert follows the BlockUser call, and the handler is told only after the alert's
			// task completes.
			await PlatformTasks.AlertDialog (_Context, LocalizedReportedTitle, LocalizedReported);
			var handler = _ContextReference.Target as IReceivedChallengeHandler;
			if (handler != null) {
				handler.OnGamerReported ();
			}
		}

		async public Task<long> GetChallengesCount (string account)
		{
			var stats = await GamesUtil.GetGameStats (account, _GameId);

			// A null stats result counts as zero. Otherwise sent and received challenges are
			// summed, for example 3 initiated and 4 received give 7.
			return stats != null ? (stats.Initiated + stats.Received) : 0;
		}


		public bool IsChallengeExpired ()
		{
			// An expiration of zero or less means the challenge never expires. Otherwise it is
			// compared with the current time in milliseconds; for example, expiration 1000 with a
			// clock of 2000 counts as expired.
			if (_CurrentChallenge.Expiration > 0 && _CurrentChallenge.Expiration < CommonUtils.CurrentTimeMillis ()) {
				// The alert is started but not awaited, so true is returned while the dialog is
				// still open.
				ExceptionSupport.DieOnException (PlatformTasks.AlertDialog (_Context, Catalog.GetString("Uh Oh"), Catalog.GetString("This challenge has expired!")));
				return true;
			}

			return false;
		}
			

		public string LocalizedReportedTitle { get { return Catalog.GetString ("Thank you", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportedTitle.png"); } }

		public string LocalizedReported { get { return Catalog.GetString ("This user has been reported.", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReported.png"); } }

		public string LocalizedMenuReport { get { return Catalog.GetString("Report", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedMenuReport.png"); } }

		public string LocalizedReportTitle { get { return Catalog.GetString ("Report User", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportTitle.png"); } }
		public string LocalizedReportPorn { get { return Catalog.GetString ("Porn Pictures", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportPorn.png"); } }
		public string LocalizedReportScam { get { return Catalog.GetString ("Scam or Prostitution", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportScam.png"); } }
		public string LocalizedReportHarassment { get { return Catalog.GetString ("Harassment", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportHarassment.png"); } }
		public string LocalizedReportSpam { get { return Catalog.GetString ("Spam Advertisement", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportSpam.png"); } }
		public string LocalizedReportCopyright { get { return Catalog.GetString ("Copyright infringment", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportCopyright.png"); } }
		public string LocalizedReportOthers { get { return Catalog.GetString ("Others", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedReportOthers.png"); } }
		public string LocalizedNotice { get { return Catalog.GetString ("Do not receive request from this person", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedNotice.png");} }
		public string LocalizedNoticeReport { get { return Catalog.GetString ("When you report this person, you will NEVER receive challenges from this person. Are you sure want to report this person?", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedNoticeReport.png"); } }

		public string LocalizedWorld { get { return Catalog.GetString ("World", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedWorld.png"); } }

		public string LocalizedRunAway { get { return Catalog.GetString ("RUN AWAY", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedRunAway.png"); } }
		public string LocalizedAccept { get { return Catalog.GetString ("ACCEPT", "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedAccept.png"); } }

		/// <summary>
		/// These two strings are static, unlike the others, so they can be read without an
		/// instance.
		/// </summary>
		public static string LocalizedOops { get { return Catalog.GetString ("Oops!", "as in: Oops! there was a problem!"); } }
		public static string LocalizedThereWasAProblem { get { return Catalog.GetString ("There was a problem loading this challenge.", "the system could not load a received game challenge"); } }

		public string LocalizedChallengeCount(long count)
		{
			// Catalog picks the singular or plural form from the count narrowed to int, then
			// Format fills {0} with the original long. For example, 1 gives "Challenge 1 time" and
			// 5 gives "Challenge 5 times" in English.
			return Catalog.Format (Catalog.GetPluralString ("Challenge {0} time", "Challenge {0} times", (int)count, "https://translations.example/translation/2015_August_V1/Games/ChallengeReceivedViewModel_LocalizedChallengeCount.png"), count);
		}
	}
}
