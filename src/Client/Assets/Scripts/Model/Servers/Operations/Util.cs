/*
 * Static helpers: bit tricks on ints, merging keyed send dictionaries, ordering and stepping back
 * through tutorial states, and mapping weapon types to and from their damage parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
	public static class Util
	{
		public const float timeDifForLogging = 20.5f;

		/// <summary>
		/// Copy-paste of "Integer.highestOneBit"
		/// </summary>
		public static int highestOneBit(int i)
		{
			// Copies the top set bit into every lower bit, then subtracts the value shifted right
			// once to leave only the top bit. 20 (10100) becomes 31, and 31 - 15 gives 16. Zero
			// gives 0, and any negative input gives int.MinValue.
			i |= (i >> 1);
			i |= (i >> 2);
			i |= (i >> 4);
			i |= (i >> 8);
			i |= (i >> 16);
			
			return i - ((int)((uint)i >> 1));
		}
		
		/// <summary>
		/// Copy-paste of "Integer.numberOfLeadingZeros"
		/// </summary>
		public static int numberOfLeadingZeros(int ii)
		{
			// Binary search that halves the unknown width each step while counting zeros in n. For
			// 1: n goes 17, 25, 29, 31, and the final top bit is 0, so the result is 31.
			if (ii == 0)
				return 32;
			var i = (uint)ii;
			
			var n = 1;
			if ((int)(i >> 16) == 0) { n += 16; i <<= 16; }
			if ((int)(i >> 24) == 0) { n +=  8; i <<=  8; }
			if ((int)(i >> 28) == 0) { n +=  4; i <<=  4; }
			if ((int)(i >> 30) == 0) { n +=  2; i <<=  2; }
			n -= (int) (i >> 31);
			return n;
		}		

		public static Dictionary<byte, object> MergeSendingDatas(params Dictionary<byte, object>[] datas)
		{
			// Flattens every dictionary into one. A key repeated across inputs makes ToDictionary
			// throw ArgumentException.
			return datas.SelectMany(dict => dict).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		private static readonly List<TutorialState> order = new[]
		                                                    {
			                                                    TutorialState.Welcome,
			                                                    TutorialState.TutorialMap,
			                                                    TutorialState.UpgradeShip,
			                                                    TutorialState.Exam,
			                                                    TutorialState.Complete,
			                                                    TutorialState.Ended,
		                                                    }.ToList();
		
		/// <summary>
		/// The result's sign gives the order by position in the list: Welcome against Exam gives 0
		/// - 3 = -3. Equal states return 0 before the lookup, so two equal unlisted states do not
		/// throw.
		/// </summary>
		public static int CompareTutorialStates(TutorialState state1, TutorialState state2)
		{
			if (state1 == state2)
				return 0;
			var index1 = order.IndexOf(state1);
			var index2 = order.IndexOf(state2);
			if (index1 == -1 || index2 == -1)
				throw new ArgumentException();
			return index1 - index2;
		}
		
		/// <summary>
		/// Maps each state to the start of its pair: TutorialMap to Welcome and Exam to
		/// UpgradeShip. Complete and Ended both map to Ended. Any other state throws.
		/// </summary>
		public static TutorialState PrevState(this TutorialState state)
		{
			switch (state)
			{
				case TutorialState.Welcome:
				case TutorialState.TutorialMap: return TutorialState.Welcome;
				case TutorialState.UpgradeShip: 
				case TutorialState.Exam: return TutorialState.UpgradeShip;
				case TutorialState.Complete:
				case TutorialState.Ended: return TutorialState.Ended;
				default:
					throw new ArgumentException();
			}
		}

		public static ShipParameterType AsShipParameter(this WeaponType wt)
		{
			switch (wt)
			{
				case WeaponType.Cannon:
					return ShipParameterType.GunDamage;
				case WeaponType.Grenade:
					return ShipParameterType.LauncherDamage;
				case WeaponType.Laser:
					return ShipParameterType.LaserDamage;
				case WeaponType.Rocket:
					return ShipParameterType.RocketDamage;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Inverse of AsShipParameter for the four damage parameters. Any other parameter throws.
		/// </summary>
		public static WeaponType AsWeaponType(this ShipParameterType spt)
		{
			switch (spt)
			{
				case ShipParameterType.GunDamage:
					return WeaponType.Cannon;
				case ShipParameterType.LauncherDamage:
					return WeaponType.Grenade;
				case ShipParameterType.RocketDamage:
					return WeaponType.Rocket;
				case ShipParameterType.LaserDamage:
					return WeaponType.Laser;
				default:
					throw new ArgumentException();
			}
		}
	}
}
