/*
 * Checks the app's mesh builders and touch handling: primitives come out closed, consistently
 * wound and of the asked size, Subdivide4 splits each triangle into four, two touches yield pinch
 * and turn deltas, and a mesh made from a mask keeps only fully masked triangles. OpenEdges and
 * MeshOf are the shared checks on every built mesh. The later tests start an App, drive it with
 * command strings (app.Run) or touches plus EngineHost.Frame, and read its state through App.Get.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeometryTests
{
    /// <summary>Asserts each directed edge is used once; returns how many have no opposite edge (0: closed, consistently wound).</summary>
    static int OpenEdges(int[] t)
    {
        HashSet<(int, int)> edges = new HashSet<(int, int)>();
        for (int i = 0; i < t.Length; i++)
        {
            // i - i % 3 is the first index of the triangle holding i and (i + 1) % 3 picks the
            // next corner, wrapping round; for i = 5 the edge is (t[5], t[3]). A set that refuses
            // the add means two triangles run the same edge in the same direction.
            Assert.True(edges.Add((t[i], t[i - i % 3 + (i + 1) % 3])), "edge used twice the same way");
        }
        // An edge whose reverse is missing lies on the border, so a grid of w by h cells has 2 *
        // (w + h) of them.
        return edges.Count(e => !edges.Contains((e.Item2, e.Item1)));
    }

    static Mesh MeshOf(GameObject go)
    {
        // Asserting the filter and collider share one mesh lets every later check on the returned
        // mesh cover both.
        Assert.Same(go.GetComponent<MeshFilter>().sharedMesh, go.GetComponent<MeshCollider>().sharedMesh);
        return go.GetComponent<MeshFilter>().sharedMesh;
    }

    [Fact]
    public void PrimitivesAreClosedWeldedMeshesOfTheirSize()
    {
        Material mat = new Material(Shader.Find("Matcap"));
        GameObject go = Prims.IcoSphere.Create(radius: 2, recursionLevel: 2, mat: mat, pos: new Vector3(1, 2, 3), col: Color.red);
        Mesh sphere = MeshOf(go);
        Assert.Equal(new Vector3(1, 2, 3), go.transform.position);
        // Recursion level 2 takes the icosahedron's 12 vertices to 42 and then 162, and its 20
        // faces to 320 triangles, which is 960 indices.
        Assert.Equal((162, 960), (sphere.vertexCount, sphere.triangles.Length));
        Assert.Equal(0, OpenEdges(sphere.triangles));
        Assert.All(sphere.vertices, v => Assert.Equal(2, v.magnitude, 4));
        Assert.All(sphere.colors, c => Assert.Equal(Color.red, c));
        // The renderer must hold a different Material instance from the one passed in.
        Assert.NotSame(mat, go.GetComponent<MeshRenderer>().sharedMaterial);

        Mesh cube = MeshOf(Prims.Cube.Create(pos: Vector3.zero, mat: mat, size: 2, col: Color.white));
        // 3600 indices are 1200 triangles, 100 per face (10 by 10 quads of two triangles); a
        // closed welded surface needs V = E - F + 2 = 1800 - 1200 + 2 = 602.
        Assert.Equal((602, 3600), (cube.vertexCount, cube.triangles.Length));
        Assert.Equal(0, OpenEdges(cube.triangles));
        Assert.All(cube.vertices, v => Assert.Equal(1, Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)), 4));

        Mesh torus = MeshOf(Prims.Torus.Create(pos: Vector3.zero, mat: mat, col: Color.white));
        // For a torus V - E + F = 0, which 1152 vertices, 3456 edges and 2304 triangles satisfy.
        Assert.Equal((1152, 6912), (torus.vertexCount, torus.triangles.Length));
        Assert.Equal(0, OpenEdges(torus.triangles));
        // Each vertex lies 0.4 from the circle of radius 1 in the xz plane, so the tube's radius
        // is 0.4.
        Assert.All(torus.vertices, v => Assert.Equal(0.4f, new Vector2(new Vector2(v.x, v.z).magnitude - 1, v.y).magnitude, 4));

        Mesh plane = MeshOf(Prims.Plane.Create(mat: mat, pos: Vector3.zero, h: 6, w: 4, colors: Color.white, hSegments: 10, wSegments: 5));
        // 10 by 5 cells give 11 * 6 = 66 vertices and 100 triangles; the border has 2 * (10 + 5) =
        // 30 edges.
        Assert.Equal((66, 300), (plane.vertexCount, plane.triangles.Length));
        Assert.Equal(30, OpenEdges(plane.triangles));
        // Width 4 runs along x and height 6 along z, so the extents are half of each, with none in
        // y.
        Assert.Equal(new Vector3(2, 0, 3), plane.bounds.extents);
        // The plain grid plane, with more columns than rows: each cell its two triangles.
        Mesh grid = PlaneMesh.Create(2, 3, 4, 3);
        Assert.Equal(12, grid.triangles.Length / 3);
        // 12 triangles are 6 cells, and 10 border edges fit a grid of 3 by 2 cells.
        Assert.Equal(10, OpenEdges(grid.triangles));

        Mesh copy = MeshOf(Prims.baseMesh.Create(sphere, mat, Color.blue));
        Assert.NotSame(sphere, copy);
        Assert.Equal(sphere.vertices, copy.vertices);
        Assert.Equal(sphere.triangles, copy.triangles);
        Assert.All(copy.colors, c => Assert.Equal(Color.blue, c));
    }

    [Fact]
    public void Subdivide4MakesFourTrianglesEachWithOneSharedMidpointPerEdge()
    {
        Vector3[] v = { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) };
        Color[] c = { Color.black, Color.white, Color.white, Color.white };
        Vector3[] n = Enumerable.Repeat(Vector3.up, 4).ToArray();
        // Two triangles share the diagonal 0-2, so the quad has 5 distinct edges: 4 + 5 midpoints
        // make 9 vertices, and 8 triangles make 24 indices.
        MeshHelper.data d = MeshHelper.Subdivide4(v, n, new[] { 0, 1, 2, 0, 2, 3 }, c, new Vector2[0], new Vector2[0], new Vector2[0]);

        Assert.Equal(9, d.vertices_.Length);
        Assert.Equal(24, d.triangles_.Length);
        // Each of the 4 outer edges is split in two, giving 8 border edges.
        Assert.Equal(8, OpenEdges(d.triangles_));
        Assert.Single(d.vertices_, p => p == new Vector3(0.5f, 0, 0.5f));
        int mid = System.Array.IndexOf(d.vertices_, new Vector3(0.5f, 0, 0.5f));
        // The diagonal's midpoint lies in 3 of the 4 new triangles on each side, 6 in all.
        Assert.Equal(6, d.triangles_.Count(i => i == mid));
        // The midpoint of corners 0 (black) and 2 (white) gets their average colour, 0.5 grey with
        // alpha 1.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), d.colors_[mid]);
        Assert.Equal(9, d.normals_.Length);
        Assert.All(d.normals_, p => Assert.Equal(Vector3.up, p));
        Assert.Empty(d.uv_);

        // The app's subdivision keeps the sphere's texture mapping, a uv for each old vertex and midpoint.
        using App app = new App();
        Mesh sphere = App.Get<ObjectsManager>().objects[0].mesh;
        Vector2[] uv = sphere.uv;
        app.Run("call MeshManager.subdevideMesh");
        app.Until(() => !App.Get<Sculpter>().waitingScreen.activeSelf);
        Assert.Equal(sphere.vertexCount, sphere.uv.Length);
        // The old uvs must remain as the first entries, with new ones only appended after them.
        Assert.Equal(uv, sphere.uv.Take(uv.Length));
    }

    [Fact]
    public void TwoTouchesGiveThePinchAndTheTurn()
    {
        using App app = new App();
        Input.SetTouch(0, TouchPhase.Began, new Vector2(260, 640));
        // The touches start 200 apart on a horizontal line.
        Input.SetTouch(1, TouchPhase.Began, new Vector2(460, 640));
        EngineHost.Frame();
        Input.SetTouch(0, TouchPhase.Moved, new Vector2(210, 640));
        Input.SetTouch(1, TouchPhase.Moved, new Vector2(510, 640));
        EngineHost.Frame();
        DetectTouchMovement.Calculate();
        // Moving them to 210 and 510 makes them 300 apart: a pinch delta of 300 - 200 = 100 with
        // no turn.
        Assert.Equal(100, DetectTouchMovement.pinchDistanceDelta, 3);
        Assert.Equal(0, DetectTouchMovement.turnAngleDelta, 3);

        Input.SetTouch(0, TouchPhase.Moved, new Vector2(360, 490));
        Input.SetTouch(1, TouchPhase.Moved, new Vector2(360, 790));
        EngineHost.Frame();
        DetectTouchMovement.Calculate();
        Assert.Equal(0, DetectTouchMovement.pinchDistanceDelta, 3);
        // The pair stays 300 apart but now lies vertical instead of horizontal, so the pinch delta
        // is 0 and the turn is 90 degrees.
        Assert.Equal(90, DetectTouchMovement.turnAngleDelta, 3);

        Input.SetTouch(1, TouchPhase.Ended, new Vector2(360, 790));
        EngineHost.Frame();
        EngineHost.Frame();
        DetectTouchMovement.Calculate();
        // With one touch left, both deltas must be zero.
        Assert.Equal((0f, 0f), (DetectTouchMovement.pinchDistanceDelta, DetectTouchMovement.turnAngleDelta));
        Input.SetTouch(0, TouchPhase.Ended, new Vector2(360, 490));
        EngineHost.Frame();
    }

    [Fact]
    public void MeshFromMaskHoldsTheFullyMaskedTriangles()
    {
        using App app = new App();
        ObjectsManager objects = App.Get<ObjectsManager>();
        Assert.Contains("Nothing is masked", app.Run("call MeshManager.createMeshFromMask", "show"));
        Assert.Single(objects.objects);

        Mesh mesh = objects.objects[0].mesh;
        Vector3[] v = mesh.vertices;
        Color[] c = mesh.colors;
        // Alpha 0.2 marks the vertices above y 0.5; every other vertex gets alpha 1, so only
        // triangles lying wholly in the upper part have all three corners marked.
        for (int i = 0; i < v.Length; i++) c[i].a = v[i].y > 0.5f ? 0.2f : 1;
        mesh.colors = c;
        int[] t = mesh.triangles;
        // Keeps each index whose triangle (starting at i - i % 3) has all three corners above y
        // 0.5, in the original order.
        int[] masked = t.Where((x, i) => v[t[i - i % 3]].y > 0.5f && v[t[i - i % 3 + 1]].y > 0.5f && v[t[i - i % 3 + 2]].y > 0.5f).ToArray();
        app.Run("call MeshManager.createMeshFromMask");

        Assert.Equal(2, objects.objects.Count);
        Assert.Equal(1, objects.currentSculpterIndex);
        Mesh made = objects.objects[1].mesh;
        Assert.Equal("Sphere mask", objects.objects[1].go.name);
        // The new mesh must list the masked triangles' corner positions in the same order.
        Assert.Equal(masked.Select(i => v[i]), made.triangles.Select(i => made.vertices[i]));
        // The new mesh keeps only the vertices those triangles use.
        Assert.Equal(masked.Distinct().Count(), made.vertexCount);
        Assert.All(made.vertices, p => Assert.True(p.y > 0.5f));
        Assert.All(made.colors, p => Assert.Equal(0.2f, p.a));
    }
}
