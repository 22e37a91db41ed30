/*
 * Registers one dropdown, amount_src, in this Data subclass's props, pairing four labels with the
 * integer array 1, 2, 3.
 */
using System.Collections.Generic;

namespace Shaders.GUI.Dropdowns
{
	public class GUI_GrayScale : Data 
	{
		public GUI_GrayScale()
		{
			GUI_GrayScale self = this;
			Dictionary<string, Property> data = new Dictionary<string, Property>()
			{
				{"amount_src", new Property(new[] {"Following Slider", "Vertex R", "Vertex G", "Vertex B"}, new[] { 1, 2, 3 }) }
			};
			self.props = data;
		}
	}
}
