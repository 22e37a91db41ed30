namespace UnityClient.Configs
{
	/// <summary>The platform a build is made for (DevelopManager.CurrentPlatform).</summary>
	public enum TargetPlatform
	{
		Unknown,
		WebPlayerStreamed,
		WebGL,
		Android,
		WindowsPlayer,
		WindowsPhone
	}
}
