namespace Shaders.GUI.Dropdowns
{
	/// <summary>
	/// One dropdown: its options, and the keyword slots that choosing an option turns on
	/// (option i, from the second on, turns on Keywords[i - 1]; the first turns none on).
	/// </summary>
	public class Property
	{
		public readonly string[] Options;
		public readonly int[] Keywords;

		public Property(string[] options, int[] keywords)
		{
			Options = options;
			Keywords = keywords;
		}

		public Property(string[] options, int keyword) : this(options, new[] { keyword })
		{
		}
	}
}
