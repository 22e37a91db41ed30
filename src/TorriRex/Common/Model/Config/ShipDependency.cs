/*
 * Describes a requirement that a given ship reach a given level. The factory helpers build arrays
 * of zero, one or two such requirements.
 */
namespace TorriRex.Model.Config {
    public struct ShipDependency {

        public ShipId Ship;
        public int Level;

        public ShipDependency(ShipId ship, int level) {
            this.Ship = ship;
            this.Level = level;
        }

        /// <summary>
        /// Make() returns this one shared empty instance rather than a new array each call.
        /// </summary>
        public readonly static ShipDependency[] Zero = new ShipDependency[0];

        #region Make methods
        public static ShipDependency[] Make() {
            return Zero;
        }

        public static ShipDependency[] Make(ShipId ship, int level) {
            return new [] { new ShipDependency(ship, level) };
        }

        public static ShipDependency[] Make(ShipId ship1, int level1, ShipId ship2, int level2) {
            return new[] { 
                new ShipDependency(ship1, level1),
                new ShipDependency(ship2, level2)
            };
        }
        #endregion
    }
}
