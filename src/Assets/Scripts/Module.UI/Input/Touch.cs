/*
 * Plain value record of one pointer event; ToString gives, for example, {0,position,Began,mouse},
 * where the last part appears only for mouse input.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public struct Touch
    {
        public int Finger;
        public Vector2 Position;
        public TouchPhase Phase;
        public bool ItsMouse;

        public override string ToString()
        {
            return string.Format("{{{0},{1},{2}{3}}}", Finger, Position, Phase, ItsMouse ? ",mouse" : string.Empty);
        }
    }
}
