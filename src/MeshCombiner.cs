using System.Collections.Generic;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
    public VehicleControll vehicleControll;
    [HideInInspector]
    public bool combineB;

    void Update()
    {
        if (!combineB)
            return;
        // Вершины всех блоков в один меш, блоки скрываем
        List<Vector3> vertices = new List<Vector3>();
        List<Transform> parts = vehicleControll.listBlock;
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] == null || parts[i].parent != vehicleControll.transform)
                continue;
            Vector3[] v = parts[i].GetComponent<MeshFilter>().sharedMesh.vertices;
            for (int k = 0; k < v.Length; k++)
                vertices.Add(transform.InverseTransformPoint(parts[i].TransformPoint(v[k])));
            parts[i].GetComponent<MeshRenderer>().enabled = false;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        GetComponent<MeshFilter>().mesh = mesh;
        combineB = false;
    }
}
