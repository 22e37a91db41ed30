/*
 * Extends the line mesh generator so the generated mesh lives in a MeshFilter on a GameObject. The
 * object and filter are checked on every access. A missing or destroyed object is replaced by a
 * new one with a MeshFilter, and a missing filter is added; ObjectIsNew and MeshFilterIsNew record
 * what this instance created. Setting the mesh goes through SetMeshValue, which stores it in the
 * base class and then shares it with the filter.
 */
using System;
using UnityEngine;

namespace MeshGenerate.LineRender{
	[Serializable]
	public class ObjectGenerator : MeshGenerator{
		[HideInInspector] [SerializeField] private GameObject _gameObject;
		//'New' in a way, that it was created by an instance of a class
		//ObjectIsNew is for an object that was not specified externally
		[SerializeField] [HideInInspector] protected bool ObjectIsNew, MeshFilterIsNew;

		//Three constructors for easier usage
		public ObjectGenerator(Vector3[] lineVertices) : base(lineVertices){}
		public ObjectGenerator(Vector3[] lineVertices,GameObject gameObject) : base(lineVertices){LineObject = gameObject;}
		public ObjectGenerator(Vector3[] lineVertices,MeshFilter meshFilter) : base(lineVertices){LineObject = meshFilter.gameObject;}

		private void CheckGameObject(){
			// Unity's bool conversion also treats a destroyed object as false, so it is recreated.
			if (_gameObject == false) {CreateNewObject();return;}
			if (_gameObject.GetComponent<MeshFilter>())return;
			
			AddMeshFilter();
		}

		private void AddMeshFilter(){_gameObject.AddComponent<MeshFilter>();MeshFilterIsNew = true;}
		private void CreateNewObject(){_gameObject = new GameObject();ObjectIsNew = true;AddMeshFilter();}

		private void SetMeshValue(Mesh newValue){
			MeshFilter mF = MeshFilterComponent;

			Mesh oldMesh = mF.sharedMesh;
			if (oldMesh)
			{
				// Once the filter holds a mesh, it cannot be set to none, and assigning the same
				// mesh again does nothing.
				if (!newValue)throw new ArgumentException("Can't set Mesh to none","value");
				if (oldMesh == newValue)return;
			}

			base.Mesh = newValue;
			mF.sharedMesh = base.Mesh;
		}

		public override MeshGeneratorBaseClass SetMesh(Mesh newValue){SetMeshValue(newValue);return this;}

		public GameObject LineObject{
			get{CheckGameObject(); return _gameObject;}
			set{
				if (!value)throw new ArgumentException("!value");
				
				_gameObject = value;
				ObjectIsNew = false;
				CheckGameObject();
			}
		}
		public bool IsNewObjectCreated{get{return ObjectIsNew;}}

		public MeshFilter MeshFilterComponent{
			get{
				CheckGameObject();
				return _gameObject.GetComponent<MeshFilter>();
			}
			set{
				if (!value)throw new ArgumentException("Existing MeshFilter is expected","value");

				LineObject = value.gameObject;
				MeshFilterIsNew = false;
			}
		}
		public bool IsNewMeshFilterCreated{get{return MeshFilterIsNew;}}

		public override Mesh Mesh{
			get{
				MeshFilter meshFilter = MeshFilterComponent;
				Mesh mesh = meshFilter.sharedMesh;

				// Without a mesh on the filter, the null value is passed to base.Mesh, and
				// whatever base.Mesh then returns is put on the filter.
				if (mesh) {return mesh;}

				base.Mesh = mesh;
				mesh = base.Mesh;
				meshFilter.sharedMesh = mesh;

				return mesh;
			}
			set{SetMeshValue(value);}
		}
	}
}
