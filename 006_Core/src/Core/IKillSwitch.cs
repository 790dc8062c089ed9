namespace Core
{
	/// <summary>A screen that answers the kill switch (the app's base activities).</summary>
	public interface IKillSwitch
	{
		void KillApp(EKillSwitch command);
	}
}
