using UnityClient.Utility;

namespace UnityClient.Controllers
{
	/// <summary>A scene object that fights on a side (ships, towers, rockets); ArenaUtils.Team reads it.</summary>
	public interface IWithTeam
	{
		Team Team { get; }
	}
}
