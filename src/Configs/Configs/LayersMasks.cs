/*
 * Defines Unity layer bit masks and combined weapon collision masks, and converts between a layer
 * number and its single-bit mask.
 */
namespace UnityClient.Configs
{
    public class LayersMasks
    {
        /// <summary>
        /// These three are already masks, not layer numbers: 1, 2 and 4 are the bits for layers 0,
        /// 1 and 2.
        /// </summary>
        public const int LAYER_DEFAULT = 1;
        public const int LAYER_TRANSPARENT = 2;
        public const int LAYER_IGNORE_RAYCAST = 4;

        public const int LAYER_GRANIZA = 1 << 8;
        public const int LAYER_GUI = 1 << 9;
        public const int LAYER_CAST_SHADOWS = 1 << 10;
        public const int LAYER_RESIVE_SHADOWS = 1 << 11;
        public const int LAYER_CLOUDS_RESIVE_SHADOWS = 1 << 12;
        public const int LAYER_MOUNTAINS = 1 << 14;
        public const int LAYER_ENEMY = 1 << 15;
        public const int LAYER_LEVEL = 1 << 16;
        public const int LAYER_PLAYER = 1 << 17;
        public const int LAYER_ALLY = 1 << 18;

        public const int LAYER_MAP_ELEMENT = 1 << 19;
        public const int LAYER_WEAPON = 1 << 20;
        /// <summary>
        /// The three weapon masks differ only in which friendly layers they include: the ally
        /// variant leaves out LAYER_ALLY, and the last one adds LAYER_PLAYER.
        /// </summary>
        public const int LAYER_ALLY_WEAPON_COLLISION = LAYER_MOUNTAINS | LAYER_ENEMY | LAYER_LEVEL;
        public const int LAYER_WEAPON_COLLISION = LAYER_MOUNTAINS | LAYER_ENEMY | LAYER_LEVEL | LAYER_ALLY;
        public const int LAYER_WEAPON_COLLISION_WITH_ME = LAYER_MOUNTAINS | LAYER_ENEMY | LAYER_LEVEL | LAYER_PLAYER | LAYER_ALLY;

        public static int GetLayerMask(int layerNum)
        {
            return 1 << layerNum;
        }

        /// <summary>
        /// Returns the index of the lowest set bit. For example, 0x60000 has bits 17 and 18 set and
        /// gives 17. A mask of 0, or a negative mask with bit 31 set, skips the loop and gives -1.
        /// </summary>
        public static int GetLayerNum(int layerMask)
        {
            int layerNum = 0;
            while (layerMask > 0)
            {
                if ((layerMask & (1 << layerNum)) != 0)
                    return layerNum;
                layerNum++;
            }
            return -1;
        }
    }
}
