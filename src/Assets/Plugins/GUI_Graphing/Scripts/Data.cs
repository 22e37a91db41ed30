using System.Collections.Generic;

namespace Shaders.GUI.Dropdowns
{
	/// <summary>
	/// The dropdowns of one shader's inspector: shader property name -> its options and the
	/// keyword slots they switch. Subclasses fill props in their constructor.
	/// </summary>
	public class Data
	{
		/// <summary>Option lists shared by several shaders.</summary>
		protected static readonly Dictionary<string, string[]> pres = new Dictionary<string, string[]>()
		{
			{"uvSet", new[] {"UV0", "UV1"}},
			{"rg_gb_ba", new[] {"RG", "GB", "BA"}},
		};

		public Dictionary<string, Property> props = new Dictionary<string, Property>();
	}
}
