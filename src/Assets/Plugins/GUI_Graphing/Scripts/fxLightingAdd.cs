/*
 * Fills props with seven dropdown entries whose label lists come from the inherited pres lookup:
 * three UV-set choices and four noise-channel choices.
 */
using System.Collections.Generic;

namespace Shaders.GUI.Dropdowns
{
    public class fxLightingAdd : Data
    {
        public fxLightingAdd()
        {
            fxLightingAdd self = this;
            Dictionary<string, Property> data = new Dictionary<string, Property>()
			{
                {"MainTexUVs", new Property(pres["uvSet"], 3)},
                {"MaskTexUVs", new Property(pres["uvSet"], 6)},
                {"NoiseTexUVs", new Property(pres["uvSet"], 8)},
                {"NoiseCh1", new Property(pres["rg_gb_ba"], new int[]{ 9,10})},
                {"NoiseCh2", new Property(pres["rg_gb_ba"], new int[]{11,12})},
                {"NoiseCh3", new Property(pres["rg_gb_ba"], new int[]{13,14})},
                {"NoiseCh4", new Property(pres["rg_gb_ba"], new int[]{15,16})},
            };
            self.props = data;
        }
    }
}
