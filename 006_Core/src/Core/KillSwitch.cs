using System;

namespace Core
{
	/// <summary>
	/// Process-wide kill switch: PlatformUtils.CheckNeedUpdate sets KillFlag from the server's
	/// protocol version and tells every listening screen; a screen created while the flag is on
	/// asks for the update itself, and PresentingKillDialog keeps one dialog at a time.
	/// </summary>
	public static class KillSwitch
	{
		public static bool KillFlag { get; set; }

		public static bool PresentingKillDialog { get; set; }

		public static event Action<EKillSwitch> KillListener;

		public static void KillApp(EKillSwitch command)
		{
			var listener = KillListener;
			if (listener != null)
			{
				listener(command);
			}
		}
	}
}
