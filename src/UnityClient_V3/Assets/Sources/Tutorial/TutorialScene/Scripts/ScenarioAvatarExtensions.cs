namespace UnityClient.Tutorial
{
	/// <summary>
	/// The tutorial states under ClientCore call SetText(text, animateNewText: true), written for an avatar that
	/// animates its new text; this ScenarioAvatar shows the text at once, so the text is set as SetText(text) does
	/// (the skip label off).
	/// </summary>
	public static class ScenarioAvatarExtensions
	{
		public static bool SetText(this ScenarioAvatar avatar, string text, bool animateNewText)
		{
			return avatar.SetText(text);
		}
	}
}
