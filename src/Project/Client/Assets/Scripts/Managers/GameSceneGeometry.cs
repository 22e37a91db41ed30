/*
 * Runs console commands that show, hide, destroy or re-material named groups of scene geometry,
 * and can merge the child meshes into one mesh per material. GetGeometries maps a group name to
 * its inspector array, and DoForGeometry applies a per-object action to that array. Non-test
 * builds may only touch groups that GetGeometries marks as changeable on release. SetSimpleMat and
 * RestoreMat edit the shared scene materials in place by index. GenerateMegamesh fills
 * _separateMeshes and _megaMeshes, which SetSeparateMesh and SetMegamesh then switch between.
 */
using System;
using System.Collections.Generic;
using UnityClient.GUI_Scripts.Chat;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Managers
{
    /// <summary>
    /// Groups are assigned in the inspector, and the public methods take the same group and type
    /// words that Help prints.
    /// </summary>
    public class GameSceneGeometry : MonoBehaviour, ICustomizable
    {
        private Unity.Utils.LogLevel _logLevel = Unity.Utils.LogLevel.Info;
        
        /// <summary>
        /// Count of material slots that SetSimpleMat and RestoreMat loop over for "all"; both
        /// material arrays must hold at least this many entries.
        /// </summary>
        private const int _materialsNumber = 5;

        [SerializeField] private GameObject[] _coreObjs;
        [SerializeField] private GameObject[] _boundObjs;
        [SerializeField] private GameObject[] _buoys;
        [SerializeField] private GameObject[] _outerObjs;
        [SerializeField] private GameObject[] _lowerObjs;
        [SerializeField] private GameObject[] _otherObjs;
        [SerializeField] private GameObject[] _serviceObjs;

        /// <summary>
        /// _sceneMaterials and _defaultMaterials are index-matched: slot i of the defaults restores
        /// slot i of the scene materials.
        /// </summary>
        [SerializeField, Header("___________________________________")]
        private Material[] _sceneMaterials;

        [SerializeField] private Material[] _defaultMaterials;
        [SerializeField] private Material _simpleMat;

        [SerializeField, Header("___________________________________")]
        private GameObject[] _separateMeshes;
        [SerializeField] private GameObject[] _megaMeshes;

        [SerializeField, InspectorButton("GenerateMegamesh")]
        private bool _generateMegamesh;

        [SerializeField, InspectorButton("SetSeparateMesh")]
        private bool _setSeparateMesh;
        [SerializeField, InspectorButton("SetMegamesh")]
        private bool _setMegamesh; 

        /// <summary>
        /// Matching ignores case. The out flag tells DoForGeometry whether a release (non-test)
        /// build may act on the returned objects.
        /// </summary>
        private GameObject[] GetGeometries(string type, out bool canChangeOnRelease)
        {
            MonoBehaviourUtils.LogDebug(this, _logLevel, "get geometry by type {0}", type);
            
            switch (type.ToLower())
            {
                case "core":
                    canChangeOnRelease = false;
                    return _coreObjs;
                case "bound":
                    canChangeOnRelease = false;
                    return _boundObjs;
                case "buoys":
                    canChangeOnRelease = false;
                    return _buoys;
                case "outer":
                    canChangeOnRelease = true;
                    return _outerObjs;
                case "lower":
                    canChangeOnRelease = true;
                    return _lowerObjs;
                case "other":
                    canChangeOnRelease = true;
                    return _otherObjs;
                case "service":
                    canChangeOnRelease = false;
                    return _serviceObjs;
                
                // In a release build "all" leaves out the core, bound, buoys and service groups,
                // so it holds only the groups that are changeable on release.
                case "all":
                {
                    var objList = new List <GameObject>();
                    //if debug build
                    if (DevelopManager.TestBuild)
                    {
                        objList.AddRange(_coreObjs);
                        objList.AddRange(_boundObjs);
                        objList.AddRange(_buoys);
                        objList.AddRange(_serviceObjs);
                    }
                    
                    objList.AddRange(_outerObjs);
                    objList.AddRange(_lowerObjs);
                    objList.AddRange(_otherObjs);
                    canChangeOnRelease = true;
                    return objList.ToArray();
                }
                // Keeps every second object of "all". For example, 7 objects give 7/2 = 3 entries,
                // taken from indices 0, 2 and 4.
                case  "half":
                {
                    var objs = GetGeometries("all", out canChangeOnRelease);
                    var objsHalf = new GameObject[objs.Length /2] ;
                    for (int i = 0; i < objsHalf.Length; i++)
                    {
                        objsHalf[i] = objs.Length > i * 2 ? objs[i * 2] : objs[i * 2 - 1];
                    }
                    
                    return objsHalf;
                }
                // An unknown name yields an empty array rather than null, so callers simply do
                // nothing.
                default:
                    MonoBehaviourUtils.LogError(this, _logLevel, "wrong geometry type received {0}", type);
                    canChangeOnRelease = false;
                    return new GameObject[0];
            }
        }

        /// <summary>
        /// param trims the list to a leading fraction. For example, "quart" on 10 objects processes
        /// indices 0 and 1, since 10/4 = 2. Null or any other word processes every object.
        /// </summary>
        private void DoForGeometry(string geometryType, Action<GameObject> action, string param)
        {
            bool canChangeOnRelease;
            var objs = GetGeometries(geometryType, out canChangeOnRelease);
            
            MonoBehaviourUtils.LogDebug(this, _logLevel, "found {0} objs of type {1} for doing action {2}, can change on release {3}", objs.Length, geometryType,
                action.Method.Name, canChangeOnRelease);
            
            if (objs != null)
            {
                // In a release build, core, bound, buoys and service are silently skipped.
                if (DevelopManager.TestBuild || canChangeOnRelease)
                {
                    int cntObjsToProcess;
                    
                    if (param == "half")
                    {
                        cntObjsToProcess = objs.Length / 2;
                    }
                    else if (param == "quart")
                    {
                        cntObjsToProcess = objs.Length / 4;
                    }
                    else if (param == "eighth")
                    {
                        cntObjsToProcess = objs.Length / 8;
                    }
                    else
                    {
                        cntObjsToProcess = objs.Length;
                    }
                    
                    for (int i = 0; i < cntObjsToProcess; i++)
                    {
                        var obj = objs[i];
                        // Unity's bool conversion skips entries that are unassigned or already
                        // destroyed.
                        if (obj)
                        {
                            MonoBehaviourUtils.LogDebug(this, _logLevel, "do action for Obj {0}", obj.name);
                            action(obj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an index into the material arrays, 10 as the marker for "all", or -1 for an
        /// unknown word. The -1 makes the callers do nothing.
        /// </summary>
        private int GetMaterialId(string geometryType)
        {
            switch (geometryType.ToLower())
            {
                case "arch":
                    return 0;
                case "archalpha":
                    return 1;
                case "plants":
                    return 2;
                case "rocks":
                    return 3;
                case "rocks2":
                    return 4;
                case "sky":
                    return 5;
                case "all":
                    return 10;
                default:
                    MonoBehaviourUtils.LogWarn(this, _logLevel, "wrong geometry type: {0}, expected one of 'arch, archalpha, plants, rocks'", geometryType);
                    return -1;
            }
        }

        /// <summary>
        /// Unlike Disable, this ignores the build type and the param trimming and hides the three
        /// release-changeable groups outright.
        /// </summary>
        public void DisableExternalGeometry()
        {
            foreach (var obj in _outerObjs)
            {
                obj.SetActive(false);
            }
            foreach (var obj in _lowerObjs)
            {
                obj.SetActive(false);
            }
            foreach (var obj in _otherObjs)
            {
                obj.SetActive(false);
            }
        }
        
        /// <summary>
        /// The method group resolves to Unity's static Object.Destroy(Object), not to this
        /// overload, because only that signature fits Action&lt;GameObject&gt;. Unity defers the
        /// actual destruction until the end of the frame.
        /// </summary>
        public void Destroy(string type, string param = null)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle destroy {0}", type);
            DoForGeometry(type, Destroy, param);
        }

        public void Disable(string type, string param = null)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle disable {0}", type);
            DoForGeometry(type, (go) => { go.SetActive(false); }, param);
        }
        
        public void Enable(string type, string param = null)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle enble {0}", type);
            DoForGeometry(type, (go) => { go.SetActive(true); }, param);
        }

        /// <summary>
        /// Reports the count of each group except service.
        /// </summary>
        public void Info()
        {
            var message =string.Format("\tinfo\ncore objs: {0};\nbound objs: {1};\nbuoys objs: {2};\nouter objs: {3};\nlower objs: {4};\nother objs: {5};",
                _coreObjs.Length,
                _boundObjs.Length,
                _buoys.Length,
                _outerObjs.Length,
                _lowerObjs.Length,
                _otherObjs.Length);

            ChatConsoleBase.AddConsoleMessage(message);
        }
        
        public void Help()
        {
            var message = string.Format("available commands: disable, destroy, enable, simple, restore\n" + 
                                        "available params: core, bound, buoys, outer, lower, other, service, all\n" + 
                                        "geometry types: arch, archalpha, plants, rocks, sky\n" +
                                        "additional params: half, quart, eighth");
            ChatConsoleBase.AddConsoleMessage(message);
        }
        
        /// <summary>
        /// CopyPropertiesFromMaterial overwrites the shared Material object, so every renderer that
        /// uses it changes. RestoreMat undoes this from _defaultMaterials.
        /// </summary>
        public void SetSimpleMat(string geometryType)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle set simple {0}", geometryType);
            var matInd = GetMaterialId(geometryType);

            if (matInd != -1 && _sceneMaterials.Length >= _materialsNumber)
            {
                // Index 10 means "all": slots 0 to 4 each take the simple material's properties.
                if (matInd == 10) // set simple mat to all
                {
                    for (int i = 0; i < _materialsNumber; i++)
                    {
                        _sceneMaterials[i].CopyPropertiesFromMaterial(_simpleMat);
                    }
                }
                else
                {
                    _sceneMaterials[matInd].CopyPropertiesFromMaterial(_simpleMat);
                }
            }
        }
        
        public void RestoreMat(string geometryType)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle restore {0}", geometryType);
            var matInd = GetMaterialId(geometryType);

            // Also needs _defaultMaterials to cover every slot, because each restore reads the
            // default at the same index.
            if (matInd != -1 && _sceneMaterials.Length >= _materialsNumber && _defaultMaterials.Length >= _materialsNumber)
            {
                if (matInd == 10) // restore mat for all
                {
                    for (int i = 0; i < _materialsNumber; i++)
                    {
                        _sceneMaterials[i].CopyPropertiesFromMaterial(_defaultMaterials[i]);
                    }
                }
                else
                {
                    _sceneMaterials[matInd].CopyPropertiesFromMaterial(_defaultMaterials[matInd]);
                }
            }
            
            
        }

        /// <summary>
        /// Groups every active child MeshRenderer by material name. Renderers on inactive objects
        /// are not returned by GetComponentsInChildren, so they stay out of the merge.
        /// </summary>
        public void GenerateMegamesh()
        {
            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            
            var matDict = new Dictionary <string, Material>();
            var megameshList = new List<GameObject>();
            var separateObjsList = new List<GameObject>();

            foreach (var rend in meshRenderers)
            {
                // Keyed by name, so two materials that share a name end up in one group drawn with
                // the first material found.
                if (!matDict.ContainsKey(rend.sharedMaterial.name))
                {
                    matDict[rend.sharedMaterial.name] = rend.sharedMaterial;
                }
            }

            var combInstList = new List<CombineInstance>();

            foreach (var matName in matDict.Keys)
            {
                combInstList.Clear();

                foreach (var meshRend in meshRenderers)
                {
                    if (meshRend.sharedMaterial.name != matName)
                    {
                        continue;
                    }
                    
                    // The renderer's object must also carry a MeshFilter. Each mesh is baked with
                    // its world matrix, so the combined vertices are in world space.
                    var meshFil = meshRend.GetComponent<MeshFilter>();

                    var combinedInstance = new CombineInstance
                    {
                        mesh = meshFil.sharedMesh,
                        transform = meshFil.transform.localToWorldMatrix
                    };
                    
                    combInstList.Add(combinedInstance);
                    
                    separateObjsList.Add(meshRend.gameObject);
                    // The source objects are hidden as they are merged and kept in _separateMeshes
                    // so SetSeparateMesh can show them again.
                    meshRend.gameObject.SetActive(false);
                }
                
                // A new GameObject sits at the world origin, and assigning transform.parent keeps
                // its world placement. This lets the world-space vertices render where the
                // originals were.
                var megamesh = new GameObject("mesh_" + matName);
                megamesh.transform.parent = transform; 
            
                var mf = megamesh.AddComponent<MeshFilter>();
                mf.mesh = new Mesh();
            
                mf.mesh.CombineMeshes(combInstList.ToArray());
                var meshRend2 = megamesh.AddComponent<MeshRenderer>();
                meshRend2.sharedMaterial = matDict[matName];
                
                megameshList.Add(megamesh);
            }

            // Replaces any earlier lists, so the switch methods only know the result of the latest
            // generation.
            _separateMeshes = separateObjsList.ToArray();
            _megaMeshes = megameshList.ToArray();
        }

        
        /// <summary>
        /// Keeps the two sets mutually exclusive: separate objects get the opposite of the
        /// megameshes' state.
        /// </summary>
        private void SetMegameshActive(bool state)
        {
            foreach (var obj in _separateMeshes)
            {
                obj.SetActive(!state);
            }

            foreach (var obj in _megaMeshes)
            {
                obj.SetActive(state);
            }
        }
        
        public void SetSeparateMesh()
        {
            SetMegameshActive(false);
        }
        
        public void SetMegamesh()
        {
            // transform converts to bool through Unity's object conversion, which is true while it
            // exists, so this shows the megameshes and hides the separate objects.
            SetMegameshActive(transform);
        }
    }
}
