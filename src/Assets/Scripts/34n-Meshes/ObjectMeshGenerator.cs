/*
 * Binds mesh generation to a GameObject's MeshFilter. The GameObject and MeshFilterComponent
 * getters create the object or add a MeshFilter when missing, and flags record which of those were
 * made here. Mesh reads and writes go through the filter's sharedMesh, using the base class only
 * to obtain a new or readable mesh before storing it back on the filter. SetGameObject and SetMesh
 * return this so calls can be chained.
 */
using System;
using UnityEngine;

namespace MeshGenerate
{
	[Serializable]
	public class ObjectMeshGenerator : MeshGeneratorBaseClass
	{
		// Variables {
		[HideInInspector, SerializeField] GameObject _gameObject;
		/// <summary>
		/// Set only by CreateNewObject; cleared when an existing object is assigned.
		/// </summary>
		[HideInInspector, SerializeField] protected bool ObjectIsNew;
		[HideInInspector, SerializeField] protected bool MeshFilterIsNew;
		//      }
		// Private Methods {
		void CheckGameObject()
		{
			if (!_gameObject)
			{
				CreateNewObject();
				return;
			}
			if (_gameObject.GetComponent<MeshFilter>())
				return;
			AddMeshFilter();
		}
		void AddMeshFilter()
		{
			_gameObject.AddComponent<MeshFilter>();
			MeshFilterIsNew = true;
		}
		void CreateNewObject()
		{
			_gameObject = new GameObject();
			ObjectIsNew = true;
			AddMeshFilter();
		}
		/// <summary>
		/// Hides the base class's private SetMeshValue, so base.Mesh below is the only route into
		/// the base logic.
		/// </summary>
		void SetMeshValue(Mesh newValue)
		{
			var mf = MeshFilterComponent;
			var mesh = mf.sharedMesh;
			if (mesh)
			{
				// Once the filter holds a mesh, null cannot clear it; with an empty filter, null
				// falls through and the base class makes a new mesh.
				if (!newValue)
					throw new ArgumentException("Can't set Mesh to none", "value");
				// Assigning the mesh the filter already has does nothing, so no copy is made and
				// MeshIsNew is left unchanged.
				if (mesh == newValue)
					return;
			}
			base.Mesh = newValue;

			// Reads base.Mesh back instead of using newValue, because the base may have stored a
			// fresh mesh or an Instantiate copy.
			mf.sharedMesh = base.Mesh;
		}
		void SetObjectValue(GameObject newValue)
		{
			if (!newValue)
				throw new ArgumentException("!value");
			_gameObject = newValue;
			ObjectIsNew = false;
			// Adds a MeshFilter to the assigned object if it has none, setting MeshFilterIsNew.
			CheckGameObject();
		}
		// Public Methods {
		public virtual ObjectMeshGenerator SetGameObject(GameObject newValue)
		{
			SetObjectValue(newValue);
			return this;
		}
		public override MeshGeneratorBaseClass SetMesh(Mesh newValue)
		{
			SetMeshValue(newValue);
			return this;
		}
		//          }
		// Public Properties {
		public GameObject GameObject {
			get { 
				CheckGameObject();
				return _gameObject; 
			} 
			set {
				SetObjectValue(value);
			} 
		}
		public Boolean IsNewObjectCreated {
			get { return ObjectIsNew; }        }
		public MeshFilter MeshFilterComponent {
			get {
				CheckGameObject();
				return _gameObject.GetComponent<MeshFilter>();
			}
			set {
				if (!value)
					throw new ArgumentException("Existing MeshFilter is expected", "value");
				// The filter already exists on that object, so SetObjectValue adds nothing and the
				// flag can be cleared afterwards.
				GameObject = value.gameObject;
				MeshFilterIsNew = false;
			}
		}
		public Boolean IsNewMeshFilterCreated {
			get { return MeshFilterIsNew; }        }

		public override Mesh Mesh
		{
			get
			{
				var mf = MeshFilterComponent;
				var mesh = mf.sharedMesh;
				if (mesh)
					return mesh;
				// Reached only when the filter is empty: assigning null makes the base create a
				// new mesh with MeshIsNew set, which is then put on the filter.
				base.Mesh = mesh;
				mesh = base.Mesh;
				mf.sharedMesh = mesh;
				return mesh;
			}
			set { SetMeshValue(value); }
		}

	}
}
