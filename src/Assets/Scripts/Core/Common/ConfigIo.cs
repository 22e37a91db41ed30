/*
 * Serializes game config data to and from byte streams and exposes the codecs by type: maps with
 * their obstacles, spawn points and bonuses, and purchasable goods. Each static Read method
 * mirrors its Write method field for field, so any change to one side needs the same change to the
 * other. The constructor uses reflection to bind a chosen subset of these static methods into
 * three dictionaries keyed by data type. GetRead, GetReadUpdate and GetWrite look codecs up
 * through those dictionaries and return null for any type that is not registered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Common.Geometry;
using Common.Nexus;

using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Common.Net.RPC {
	public sealed class ConfigIo : IIoProvider {
		/// <summary>
		/// All three tables are filled here, so the getters work as soon as the object exists. A
		/// renamed method makes GetMethod return null and CreateDelegate throw, which fails
		/// construction.
		/// </summary>
		public ConfigIo() {
			InitReadUpdate();
			InitRead();
			InitWrite();
		}

		// Vector3Net
		public static Vector3Net ReadVector3Net(ByteReader data) {
			return Vector3NetUtils.ReadVector3Net(data);
		}

		// Obstacle
		public static Obstacle ReadObstacle(ByteReader data) {
			return new Obstacle {
				Verticies = ByteReaderUtils.ReadArray
					(data, ReadVector3Net),
			};
		}

		// SpawnPoint
		public static SpawnPoint ReadSpawnPoint(ByteReader data) {
			return new SpawnPoint {
				Position = Vector3NetUtils.ReadVector3Net(data),
				Rotation = QuaternionNetUtils.ReadQuaternionNet(data),
			};
		}

		// Bonus
		public static Bonus ReadBonus(ByteReader data) {
			return new Bonus {
				Type = (BonusType)data.Read7BitEncodedInt(),
				Position = Vector3NetUtils.ReadVector3Net(data),
			};
		}

		// Map
		public static Map ReadMap(ByteReader data) {
			// The wire order for a map is: obstacle list, scene as a varint, spawn point array,
			// bonus array. WriteMap emits the same sequence.
			return new Map {
				Obstacles = ByteReaderUtils.ReadList
					(data, ReadObstacle),
				Scene = (GameScene)data.Read7BitEncodedInt(),
				SpawnPoints = ByteReaderUtils.ReadArray
					(data, ReadSpawnPoint),
				Bonuses = ByteReaderUtils.ReadArray
					(data, ReadBonus),
			};
		}

		/// <summary>
		/// Fills an existing Map instead of creating one, using the same field order as the
		/// overload that returns a new map. This is the form registered for read-update.
		/// </summary>
		public static void ReadMap(ByteReader data, Map result) {
			result.Obstacles = ByteReaderUtils.ReadList
				(data, ReadObstacle);
			result.Scene = (GameScene)data.Read7BitEncodedInt();
			result.SpawnPoints = ByteReaderUtils.ReadArray
				(data, ReadSpawnPoint);
			result.Bonuses = ByteReaderUtils.ReadArray
				(data, ReadBonus);
		}

		// Maps
		public static void ReadMaps(ByteReader data, Maps result) {
			// Maps is just an array of maps, and this replaces result.Value as a whole.
			result.Value = ByteReaderUtils.ReadArray(data, ReadMap);
		}

		// Vector3Net
		public static void WriteVector3Net(ByteWriter data,
				Vector3Net value) {
			Vector3NetUtils.WriteVector3Net(data, value);
		}

		// Obstacle
		public static void WriteObstacle(ByteWriter data, Obstacle value) {
			data.WriteArray(value.Verticies, WriteVector3Net);
		}

		// SpawnPoint
		public static void WriteSpawnPoint(ByteWriter data,
				SpawnPoint value) {
			Vector3NetUtils.WriteVector3Net(data, value.Position);
			QuaternionNetUtils.WriteQuaternionNet(data, value.Rotation);
		}

		// Bonus
		public static void WriteBonus(ByteWriter data, Bonus value) {
			data.Write7BitEncodedInt((int)value.Type);
			Vector3NetUtils.WriteVector3Net(data, value.Position);
		}

		// Map
		public static void WriteMap(ByteWriter data, Map value) {
			data.WriteList(value.Obstacles, WriteObstacle);
			data.Write7BitEncodedInt((int)value.Scene);
			data.WriteArray(value.SpawnPoints, WriteSpawnPoint);
			data.WriteArray(value.Bonuses, WriteBonus);
		}

		// Maps
		public static void WriteMaps(ByteWriter data, Maps value) {
			data.WriteArray(value.Value, WriteMap);
		}

		// RealGood
		public static RealGood ReadRealGood(ByteReader data) {
			// Four strings (id, photo url, title, first title) come first, then price, currency
			// and amount as varints, with the currency carried as its enum's int value.
			return new RealGood {
				Id = data.ReadString(),
				PhotoUrl = data.ReadString(),
				Title = data.ReadString(),
				FirstTitle = data.ReadString(),
				Price = data.Read7BitEncodedInt(),
				Currency = (Currency)data.Read7BitEncodedInt(),
				Amount = data.Read7BitEncodedInt(),
			};
		}

		// RealGoods
		public static void ReadRealGoods(ByteReader data,
				RealGoods result) {
			result.Goods = ByteReaderUtils.ReadArray
				(data, ReadRealGood);
		}

		// RealGood
		public static void WriteRealGood(ByteWriter data,
				RealGood value) {
			data.WriteString(value.Id);
			data.WriteString(value.PhotoUrl);
			data.WriteString(value.Title);
			data.WriteString(value.FirstTitle);
			data.Write7BitEncodedInt(value.Price);
			data.Write7BitEncodedInt((int)value.Currency);
			data.Write7BitEncodedInt(value.Amount);
		}

		// RealGoods
		public static void WriteRealGoods(ByteWriter data,
				RealGoods value) {
			data.WriteArray(value.Goods, WriteRealGood);
		}

		/// <summary>
		/// Maps a target type to an Action&lt;ByteReader, T&gt; that fills an existing instance;
		/// only Maps, Map and RealGoods are registered.
		/// </summary>
		Dictionary<Type, Delegate> _implReadUpdate;

		void InitReadUpdate() {
			_implReadUpdate = new Dictionary<Type, Delegate>();
			var type = typeof(ConfigIo);
			var info0 = type.GetMethod("ReadMaps",
				new Type[] { typeof(ByteReader), typeof(Maps) });
			var type0 = typeof(Action<ByteReader, Maps>);
			_implReadUpdate.Add(typeof(Maps),
				Delegate.CreateDelegate(type0, info0));
			// The parameter-type array selects the filling ReadMap overload. GetMethod on the
			// overloaded name alone would be ambiguous.
			var info1 = type.GetMethod("ReadMap",
				new Type[] { typeof(ByteReader), typeof(Map) });
			var type1 = typeof(Action<ByteReader, Map>);
			_implReadUpdate.Add(typeof(Map),
				Delegate.CreateDelegate(type1, info1));
			var info2 = type.GetMethod("ReadRealGoods",
				new Type[] { typeof(ByteReader), typeof(RealGoods) });
			var type2 = typeof(Action<ByteReader, RealGoods>);
			_implReadUpdate.Add(typeof(RealGoods),
				Delegate.CreateDelegate(type2, info2));
		}

		/// <summary>
		/// The cast always succeeds, because each entry was created with exactly
		/// Action&lt;ByteReader, T&gt; for its own key. An unregistered type yields null rather
		/// than throwing, so callers must check the result.
		/// </summary>
		public Action<ByteReader, TValue> GetReadUpdate<TValue>() {
			Delegate func;
			if (_implReadUpdate.TryGetValue(typeof(TValue), out func))
				return (Action<ByteReader, TValue>)func;
			return null;
		}

		/// <summary>
		/// Maps a type to a Func&lt;ByteReader, T&gt; that builds a new value. It registers Map,
		/// Obstacle, SpawnPoint, Bonus and RealGood, but not Maps, RealGoods or Vector3Net.
		/// </summary>
		Dictionary<Type, Delegate> _implRead;

		void InitRead() {
			_implRead = new Dictionary<Type, Delegate>();
			var type = typeof(ConfigIo);
			// With only ByteReader in the type list, GetMethod picks the ReadMap overload that
			// returns a new map rather than the one that fills an existing map.
			var info0 = type.GetMethod("ReadMap",
				new Type[] { typeof(ByteReader) });
			var type0 = typeof(Func<ByteReader, Map>);
			_implRead.Add(typeof(Map),
				Delegate.CreateDelegate(type0, info0));
			var info1 = type.GetMethod("ReadObstacle",
				new Type[] { typeof(ByteReader) });
			var type1 = typeof(Func<ByteReader, Obstacle>);
			_implRead.Add(typeof(Obstacle),
				Delegate.CreateDelegate(type1, info1));
			var info2 = type.GetMethod("ReadSpawnPoint",
				new Type[] { typeof(ByteReader) });
			var type2 = typeof(Func<ByteReader, SpawnPoint>);
			_implRead.Add(typeof(SpawnPoint),
				Delegate.CreateDelegate(type2, info2));
			var info3 = type.GetMethod("ReadBonus",
				new Type[] { typeof(ByteReader) });
			var type3 = typeof(Func<ByteReader, Bonus>);
			_implRead.Add(typeof(Bonus),
				Delegate.CreateDelegate(type3, info3));
			var info4 = type.GetMethod("ReadRealGood",
				new Type[] { typeof(ByteReader) });
			var type4 = typeof(Func<ByteReader, RealGood>);
			_implRead.Add(typeof(RealGood),
				Delegate.CreateDelegate(type4, info4));
		}

		public Func<ByteReader, TValue> GetRead<TValue>() {
			Delegate func;
			if (_implRead.TryGetValue(typeof(TValue), out func))
				return (Func<ByteReader, TValue>)func;
			return null;
		}

		/// <summary>
		/// Maps a type to an Action&lt;ByteWriter, T&gt;. Unlike the read tables, it covers every
		/// static writer in this class, from Maps down to Vector3Net and RealGood.
		/// </summary>
		Dictionary<Type, Delegate> _implWrite;

		void InitWrite() {
			_implWrite = new Dictionary<Type, Delegate>();
			var type = typeof(ConfigIo);
			var info0 = type.GetMethod("WriteMaps",
				new Type[] { typeof(ByteWriter), typeof(Maps) });
			var type0 = typeof(Action<ByteWriter, Maps>);
			// Dictionary.Add throws on a repeated key, so each type can be registered only once
			// per table.
			_implWrite.Add(typeof(Maps),
				Delegate.CreateDelegate(type0, info0));
			var info1 = type.GetMethod("WriteMap",
				new Type[] { typeof(ByteWriter), typeof(Map) });
			var type1 = typeof(Action<ByteWriter, Map>);
			_implWrite.Add(typeof(Map),
				Delegate.CreateDelegate(type1, info1));
			var info2 = type.GetMethod("WriteObstacle",
				new Type[] { typeof(ByteWriter), typeof(Obstacle) });
			var type2 = typeof(Action<ByteWriter, Obstacle>);
			_implWrite.Add(typeof(Obstacle),
				Delegate.CreateDelegate(type2, info2));
			var info3 = type.GetMethod("WriteVector3Net",
				new Type[] { typeof(ByteWriter), typeof(Vector3Net) });
			var type3 = typeof(Action<ByteWriter, Vector3Net>);
			_implWrite.Add(typeof(Vector3Net),
				Delegate.CreateDelegate(type3, info3));
			var info4 = type.GetMethod("WriteSpawnPoint",
				new Type[] { typeof(ByteWriter), typeof(SpawnPoint) });
			var type4 = typeof(Action<ByteWriter, SpawnPoint>);
			_implWrite.Add(typeof(SpawnPoint),
				Delegate.CreateDelegate(type4, info4));
			var info5 = type.GetMethod("WriteBonus",
				new Type[] { typeof(ByteWriter), typeof(Bonus) });
			var type5 = typeof(Action<ByteWriter, Bonus>);
			_implWrite.Add(typeof(Bonus),
				Delegate.CreateDelegate(type5, info5));
			var info6 = type.GetMethod("WriteRealGoods",
				new Type[] { typeof(ByteWriter), typeof(RealGoods) });
			var type6 = typeof(Action<ByteWriter, RealGoods>);
			_implWrite.Add(typeof(RealGoods),
				Delegate.CreateDelegate(type6, info6));
			var info7 = type.GetMethod("WriteRealGood",
				new Type[] { typeof(ByteWriter), typeof(RealGood) });
			var type7 = typeof(Action<ByteWriter, RealGood>);
			_implWrite.Add(typeof(RealGood),
				Delegate.CreateDelegate(type7, info7));
		}

		/// <summary>
		/// Uses the same lookup as GetRead: it returns null when typeof(TValue) has no entry, for
		/// example for GetWrite&lt;string&gt;().
		/// </summary>
		public Action<ByteWriter, TValue> GetWrite<TValue>() {
			Delegate func;
			if (_implWrite.TryGetValue(typeof(TValue), out func))
				return (Action<ByteWriter, TValue>)func;
			return null;
		}
	}
}
