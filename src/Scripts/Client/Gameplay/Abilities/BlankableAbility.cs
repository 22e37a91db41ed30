namespace UnityClient.Effects.Abilities
{
	/// <summary>An ability shell that can be shown as a blank: only the look, its hits come from the server.</summary>
	public interface BlankableAbility
	{
		void MarkAsBlank();
	}
}
