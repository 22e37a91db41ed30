namespace UnityClient.GUI_Scripts.Chat
{
	/// <summary>A scene manager that the chat console's commands (destroy/disable/enable/info/help) can tune.</summary>
	public interface ICustomizable
	{
		void Destroy(string type, string param = null);
		void Disable(string type, string param = null);
		void Enable(string type, string param = null);
		void Info();
		void Help();
	}
}
