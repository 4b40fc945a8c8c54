/*
 * Turns a particle mesh toward the camera. Awake gives the renderer its own copy of the mesh and
 * caches the original vertices. Before each render, every vertex is rotated to face the current
 * camera and then back by the object's rotation, so the object's own turn is cancelled.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystemRenderer))]
public class WFX_ParticleMeshBillboard : MonoBehaviour
{
    Mesh mesh;
    Vector3[] vertices;

    Vector3[] rvertices;
    
    void Awake()
    {
        // Copying the mesh keeps the vertex edits below from changing the shared mesh asset.
        mesh = (Mesh)Instantiate (GetComponent<ParticleSystemRenderer>().mesh);
        GetComponent<ParticleSystemRenderer>().mesh = mesh;
        vertices = new Vector3[mesh.vertices.Length];
        for (int n = 0; n < vertices.Length; n++)
        {
            vertices[n] = mesh.vertices[n];
        }
        rvertices = new Vector3[vertices.Length];
    }

    void OnWillRenderObject()
    {
        if (mesh == null || Camera.current == null)
            return;

        var billboardRotation = Quaternion.LookRotation (Camera.current.transform.forward, Camera.current.transform.up);
        var inverseWorldRotation = Quaternion.Inverse (transform.rotation);

        for (var i = 0; i < rvertices.Length; i++) {
            rvertices [i] = billboardRotation * vertices [i];
            rvertices [i] = inverseWorldRotation * rvertices [i];
        }

        mesh.vertices = rvertices;
    }
}
