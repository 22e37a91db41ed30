/*
 * Picks a camera-movement state from how many touches are currently recorded in Info, giving one-,
 * two- and three-finger behaviour on top of the base CameraMover.
 */
namespace Unity.GameEngine
{
    public class TouchCameraMover : CameraMover
    {
        public TouchCameraMover(ICameraController cameraController)
            : base(cameraController)
        {
        }

        protected override int StateHash()
        {
            return Info.Count;
        }

        protected override ICameraMoverState CreateState(int count)
        {
            // Any other count, zero included, gets null instead of a state object.
            switch (count)
            {
                case 1:
                    return new CameraMoverOneFinger(Info);
                case 2:
                    return new CameraMoverTwoFinger(Info);
                case 3:
                    return new CameraMoverThreeFinger(Info);
            }
            return null;
        }
    }
}
