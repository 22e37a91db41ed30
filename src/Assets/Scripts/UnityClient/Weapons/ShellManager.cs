/*
 * Holds the shell arrays set in the inspector and maps a weapon type and grade to one element; the
 * typed getters narrow the result to the matching subclass.
 */
using TorriRex.Model.Types;
using System;
using UnityEngine;

namespace UnityClient.Weapons
{
	public class ShellManager : MonoBehaviour
	{
		[SerializeField]
		private ShellElement[] bullets;
		[SerializeField]
		private ShellElement[] flamers;
		[SerializeField]
		private RocketShellElement[] rockets;
		[SerializeField]
		private LaserShellElement[] lasers;
		[SerializeField]
		private LauncherShellElement[] bombs;

		private ShellElement GetShell(ShellElement[] collection, int grade)
		{
			// A grade past the end falls back to element 0, so grade 7 on a 3-element array gives
			// element 0; an empty array or a negative grade throws.
			return collection[grade < collection.Length ? grade : 0];
		}

		public ShellElement GetShell(WeaponType wt, int grade)
		{
			switch (wt)
			{
			case WeaponType.Cannon:
				return GetShell(bullets, grade);
			case WeaponType.Grenade:
				return GetShell(bombs, grade);
			case WeaponType.Rocket:
				return GetShell(rockets, grade);
			case WeaponType.Laser:
				return GetShell(lasers, grade);
			default:
				// Any weapon type without a case throws.
				throw new ArgumentException();
			}
		}

		public LauncherShellElement GetLauncherShell(int grade)
		{
			// as yields null when the stored element is not of the requested subclass.
			return GetShell(WeaponType.Grenade, grade) as LauncherShellElement;
		}

		public LaserShellElement GetLaserShell(int grade)
		{
			return GetShell(WeaponType.Laser, grade) as LaserShellElement;
		}

		public RocketShellElement GetRocketShell(int grade)
		{
			return GetShell(WeaponType.Rocket, grade) as RocketShellElement;
		}
	}
}
