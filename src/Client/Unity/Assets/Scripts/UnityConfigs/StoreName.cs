namespace UnityClient.Configs
{
	/// <summary>An application store the mobile build sells through.</summary>
	internal enum StoreName
	{
		GooglePlay
	}
}
