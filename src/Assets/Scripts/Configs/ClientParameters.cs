/*
 * Defines client-side attack parameters per weapon and a static lookup that picks a row from a
 * fixed four-element table by weapon type.
 */
using TorriRex.Model.Types;
using UnityEngine;

namespace UnityClient.Configs
{
    public struct ClientWeaponParameters
    {
        public float NonWsadAttackRange;

        public float WsadAttackRange;

        public float SectorAngle;

        public float FullSectorAngle;

        public float SectorCloseDistance;

        /// <summary>
        /// Chooses between the two ranges by control mode; in the current table both ranges are
        /// equal in every row.
        /// </summary>
        public float AttackRange(bool wsad)
        {
            return wsad ? WsadAttackRange : NonWsadAttackRange;
        }
    }

    public abstract class ClientParameters : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Indexed by the integer value of WeaponType, so row order must match the enum; for
        /// example, (int)type == 2 gives range 15 and sector angle 15.
        /// </summary>
        private static readonly ClientWeaponParameters[] WeaponParametersValue = new ClientWeaponParameters[]
        {
            new ClientWeaponParameters
            {
                NonWsadAttackRange = 50f,
                WsadAttackRange = 50f,
                SectorAngle = 30f,
                FullSectorAngle = 180f,
                SectorCloseDistance = 1f
            },
            new ClientWeaponParameters
            {
                NonWsadAttackRange = 180f,
                WsadAttackRange = 180f,
                SectorAngle = 30f,
                FullSectorAngle = 180f,
                SectorCloseDistance = 1f
            },
            new ClientWeaponParameters
            {
                NonWsadAttackRange = 15f,
                WsadAttackRange = 15f,
                SectorAngle = 15f,
                FullSectorAngle = 180f,
                SectorCloseDistance = 1f
            },
            new ClientWeaponParameters
            {
                NonWsadAttackRange = 60f,
                WsadAttackRange = 60f,
                SectorAngle = 60f,
                FullSectorAngle = 180f,
                SectorCloseDistance = 1f
            }
        };

        #endregion

        #region Public methods

        /// <summary>
        /// Enum values outside 0 to 3 throw IndexOutOfRangeException. The struct is returned by
        /// value, so callers cannot change the table through it.
        /// </summary>
        public static ClientWeaponParameters WeaponParameters(WeaponType type)
        {
            return WeaponParametersValue[(int) type];
        }

        #endregion
    }
}
