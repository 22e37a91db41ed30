namespace UnityClient.Tutorial
{
	/// <summary> Where the scenario avatar and its speech bubble stand on screen (ScenarioAvatar.Move looks the layout up by it). </summary>
	public enum AvatarPosition
	{
		/// <summary>
		/// Numbered from 0 in this order, so inserting a member shifts the values after it.
		/// </summary>
		Left,
		Right,
		OverLeft2,
		OverLeft3,
		OverLeft4,
		OverRightEnd,
		MovedConfirmButton,
		MovedJoystick,
	}
}
