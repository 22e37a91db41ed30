/*
 * Pair of HP and energy amounts that can be summed and tested for being large enough to matter.
 */
namespace TorriRex.Model.Battle
{
    public struct PlayerParams
    {
        public float Hp;
        public float Energy;

        public PlayerParams(float hp, float energy)
        {
            Hp = hp;
            Energy = energy;
        }

        public PlayerParams(float hp)
        {
            Hp = hp;
            Energy = 0;
        }

        /// <summary>
        /// True when either amount reaches 1: (0.5, 0.9) is not significant, but (0.5, 1) is.
        /// </summary>
        public bool IsSignificant()
        {
            return Hp >= 1
                   || Energy >= 1;
        }

        public override string ToString()
        {
            return string.Format("{{Hp: {0}, , Energy: {1}", Hp, Energy);
        }

        /// <summary>
        /// Adds component-wise, so (0.6, 0) + (0.6, 0) gives (1.2, 0), which is significant.
        /// </summary>
        public static PlayerParams operator+(PlayerParams pf1, PlayerParams pf2)
        {
            return new PlayerParams(pf1.Hp + pf2.Hp, pf1.Energy + pf2.Energy);
        }
    }
}
