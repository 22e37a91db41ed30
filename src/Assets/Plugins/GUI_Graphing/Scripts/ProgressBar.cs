/*
 * Builds this Data subclass's props with a single progress_mode dropdown that pairs two labels
 * with the integer array { 1 }.
 */
using System.Collections.Generic;

namespace Shaders.GUI.Dropdowns
{
	public class ProgressBar : Data 
    {
        #region Construction
        
        public ProgressBar()
		{
			ProgressBar self = this;
			// The whole dictionary is assigned at once, so props ends up holding exactly this one
			// entry.
			Dictionary<string, Property> data = new Dictionary<string, Property>()
			{
                // Creates Dropdown
                {"progress_mode", new Property(new[] {"Linear U", "U + Ramp"}, new[] { 1 }) }
			};
			self.props = data;
		}
        
        #endregion // Construction 
    }
}
