/*
 * Extension that adapts an ISingleFingerInput into an IInputState by wrapping it in
 * SingleFingerFilter.
 */
namespace Unity.GameEngine
{
    public static class SingleFingerInputUtils
    {
        public static IInputState WrapSingleFinger(this ISingleFingerInput input)
        {
            return new SingleFingerFilter(input);
        }
    }
}
