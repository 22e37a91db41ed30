/*
 * Default gesture state that does nothing on update or release.
 */
namespace Unity.GameEngine
{
	class CameraMoverState : ICameraMoverState
	{
		public virtual void Update()
		{}

		public virtual void Release()
		{}
	}
}
