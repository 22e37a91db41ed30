/*
 * Serializable base types for config tables. Each pairs a key with either a lower-cased resource
 * path or a direct object reference.
 */
using System;
using TorriRex.Model.Config;
using UnityClient.Effects.Abilities.Auras;
using UnityClient.Effects.Abilities.Projectile;
using UnityEngine;
using AuraEffect = UnityClient.Effects.Abilities.Auras.AuraEffect;

namespace UnityClient.Configs
{
	public static class UnityConfigsUtils
	{
		[Serializable]
		public abstract class Entry<T>
		{
			[SerializeField]
			private T _type;
			[SerializeField]
			private string _path;

			protected Entry(T type, string path)
			{
				_type = type;
				// Stored lower-cased, so Path always returns the lowered form; path must not be
				// null.
				_path = path.ToLower();
			}

			internal T Type
			{
				get { return _type; }
			}

			internal string Path
			{
				get { return _path; }
			}
		}

		[Serializable]
		public abstract class FakeEntry<T>
		{
			[SerializeField]
			private T _type;
			[SerializeField]
			private UnityEngine.Object _obj;

			/// <summary>
			/// The path argument is not kept, and no member here assigns _obj anything but null.
			/// </summary>
			internal FakeEntry(T type, string path)
			{
				_type = type;
				_obj = null;
			}

			internal T Type
			{
				get { return _type; }
			}

			internal UnityEngine.Object Obj
			{
				get { return _obj; }
			}
		}
	}
}
