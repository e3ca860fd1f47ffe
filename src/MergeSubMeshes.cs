using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Merge submeshes of the attached gameObject
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MergeSubMeshes : MonoBehaviour
{
    bool _merged;

    void Start()
    {
		_merged = false;
    }

	/// <summary>
	/// Builds one mesh on the root from every child mesh filter, one combine entry per sub-mesh, so
	/// each sub-mesh keeps its own material slot in the result.
	/// </summary>
	public void Merge(GameObject root)
	{
        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<Material> materials = new List<Material>();

        MeshFilter meshFilterRoot = root.GetComponent<MeshFilter>();
        //get all of the meshfilters from the children
        MeshFilter[] meshFilters = root.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            //make sure the parent Mesh Filter is not included
            if (meshFilter != meshFilterRoot)
            {
                //add the renderer's materials to the list
                materials.AddRange(meshFilter.renderer.materials);
                //go through every sub mesh
                for (int sub = 0; sub < meshFilter.mesh.subMeshCount; sub++)
                {
                    //create a combine instance with the submesh's information
                    CombineInstance ci = new CombineInstance();
                    // The shared mesh is read here, while the material list above comes from the
                    // per-renderer materials, so material order follows child order.
                    ci.mesh = meshFilter.sharedMesh;
                    ci.subMeshIndex = sub;
                    // World-space matrices are baked in; the root's own transform is not
                    // subtracted, so the result is only placed correctly when the root sits at the
                    // origin.
                    ci.transform = meshFilter.transform.localToWorldMatrix;
                    combineInstances.Add(ci);
                }
                // Children are destroyed as they are read, so Merge can only run once per
                // hierarchy.
                Destroy(meshFilter.gameObject);
            }
        }
        //set the mesh for the parent to the new combined sub meshes
        meshFilterRoot.mesh = new Mesh();
        // mergeSubMeshes false keeps one sub-mesh per combine entry, which must line up one to one
        // with the materials array set next.
        meshFilterRoot.mesh.CombineMeshes(combineInstances.ToArray(), false, true);
        //the new mesh uses the materials of all the merged sub meshes, so modify the parents Mesh Renderer
        root.renderer.materials = materials.ToArray();
        //reset the parent transform (helps to fix the hierarchy also)
        meshFilterRoot.transform.localScale = Vector3.one;
        // Bounds and normals are rebuilt after the combine.
        meshFilterRoot.mesh.RecalculateBounds();
        meshFilterRoot.mesh.RecalculateNormals();
        meshFilterRoot.mesh.Optimize();
		_merged = true;
	}

    /// <summary>
    /// Merges on the first Update rather than in Start, then disables itself so later frames skip
    /// the check.
    /// </summary>
    void Update()
    {
		if(!_merged)
		{
			Merge(gameObject);
			enabled = false;
		}
    }
}
