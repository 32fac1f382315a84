/*
 * Checks five pieces of scene code: a curve follower, an object pool, a polygon triangulator, a
 * gizmo drawer for camera ratios and a linked Spine mesh. Scene components are built inside
 * OpenScene so they wake as loaded objects do, then read back from their transforms, the Engine's
 * error list, the recorded Gizmos.DrawnLines or the skeleton. Engine.Step or Engine.Run moves time
 * on where a component must react to a field change. The Area helper lets triangulations be
 * checked by total covered area and index count rather than by exact triangle order.
 */
using System;
using System.Linq;
using System.Reflection;
using BezierCurves;
using Host;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class NMiscTests : NSceneTest
    {
        [Fact]
        public void FollowerRidesTheCurveAtItsPosition()
        {
            // idle gets no curve, so its check below shows that a follower without a curve leaves
            // its transform where it was set.
            FollowBezierCurveBasic lightning = null, idle = null;
            OpenScene(() =>
            {
                var curve = new GameObject("Path").AddComponent<BezierCurve3D>();
                curve.AddKeyPoint(Vector3.zero);
                curve.AddKeyPoint(new Vector3(4f, 2f, 0f));
                lightning = Build.Add<FollowBezierCurveBasic>(new GameObject("Lightning"), ("bezier", curve), ("position", 0.5f));
                idle = new GameObject("Idle").AddComponent<FollowBezierCurveBasic>();
                idle.transform.position = Vector3.one;
            });

            // Halfway between (0, 0) and (4, 2) with handles half a unit along x.
            Near(new Vector3(2f, 1f, 0f), lightning.transform.position);
            Assert.Equal(lightning.bezier.GetRotation(0.5f, Vector3.up), lightning.transform.rotation);
            // A field change only reaches the transform after a frame, hence the Step; near the
            // end of the curve x rounds to 4 at one decimal place.
            lightning.position = 0.999f;
            Engine.Step();
            Assert.Equal(4f, lightning.transform.position.x, 1);
            Assert.Equal(Vector3.one, idle.transform.position);
        }

        [Fact]
        public void PoolerHandsOutPlacedObjectsAndTakesBackOnlyItsOwn()
        {
            PoolerPopulateObject pooler = null;
            GameObject line = Engine.Prefab("Line");
            // The pool is filled with three copies of the Line prefab before any request.
            OpenScene(() => pooler = Build.Add<PoolerPopulateObject>(new GameObject("LinePool"), ("prefab", line), ("numberToPopulate", 3)));

            GameObject first = pooler.InstantiateObject(new Vector2(3f, 4f));
            Assert.True(first.activeInHierarchy);
            Assert.Equal(new Vector3(3f, 4f, 0f), first.transform.position);
            pooler.ReleaseObject(first);
            Assert.False(first.activeSelf);
            Assert.Empty(Engine.Errors);
            // The second release of an object already taken back is refused and logged, so the
            // pool only accepts objects it has handed out.
            pooler.ReleaseObject(first);
            Assert.Contains("Not foung bubble", Engine.Errors);
        }

        /// <summary>
        /// Half the absolute cross product of two edges per index triple, so winding order does not
        /// change the sign; for (0,0), (2,0), (0,1) it is |2·1 − 0·0| / 2 = 1.
        /// </summary>
        static float Area(Vector2[] points, int[] triangles)
        {
            float sum = 0f;
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector2 a = points[triangles[i]], b = points[triangles[i + 1]], c = points[triangles[i + 2]];
                sum += MathF.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
            }
            return sum;
        }

        [Fact]
        public void TriangulatorClipsTheEarsOfAPolygonInEitherWinding()
        {
            // An L shape: a 2×2 square with a 1×1 corner cut away, area 3; six corners give four
            // triangles, twelve indices.
            var shape = new[] { new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(2f, 1f), new Vector2(1f, 1f), new Vector2(1f, 2f), new Vector2(0f, 2f) };
            Vector2[] reversed = shape.Reverse().ToArray();

            int[] counterClockwise = new Triangulator(shape).Triangulate();
            int[] clockwise = new Triangulator(reversed).Triangulate();

            Assert.Equal((12, 3f), (counterClockwise.Length, Area(shape, counterClockwise)));
            Assert.Equal((12, 3f), (clockwise.Length, Area(reversed, clockwise)));
            // Two points cannot form a triangle, and three points on one line enclose nothing, so
            // both give an empty index list.
            Assert.Empty(new Triangulator(shape.Take(2).ToArray()).Triangulate());
            Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one, new Vector2(2f, 2f) }).Triangulate());
        }

        [Fact]
        public void RatioGizmosOutlineThe4By3ViewAndThe16By9Strips()
        {
            DrawCameraRatioGizmos gizmos = null;
            OpenScene(() =>
            {
                // Orthographic size 12 at x = 1 on the default 16:9 screen: the 4:3 box spans 1 ±
                // 16 (−15 to 17, top at y 12), and the strips reach 1 ± 21.333.
                MainCamera(12f, 1f, 0f);
                gizmos = new GameObject("Gizmos").AddComponent<DrawCameraRatioGizmos>();
            });

            // The editor calls it when drawing the scene view.
            typeof(DrawCameraRatioGizmos).GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gizmos, null);

            // Red segments outline the 4:3 view (four lines, eight end points); yellow ones mark
            // the 16:9 strips (six lines, twelve end points).
            var box = Gizmos.DrawnLines.Where(l => l.color == Color.red).SelectMany(l => new[] { l.from, l.to }).ToList();
            var strips = Gizmos.DrawnLines.Where(l => l.color == Color.yellow).SelectMany(l => new[] { l.from, l.to }).ToList();
            Assert.Equal((8, -15f, 17f, 12f), (box.Count, MathF.Round(box.Min(p => p.x), 3), MathF.Round(box.Max(p => p.x), 3), box.Max(p => p.y)));
            Assert.Equal((12, -20.333f, 22.333f), (strips.Count, MathF.Round(strips.Min(p => p.x), 3), MathF.Round(strips.Max(p => p.x), 3)));
        }

        [Fact]
        public void LinkedMeshShowsOnTheSlotThenSwapsItsRegion()
        {
            SkeletonAnimation hero = null;
            OpenScene(() =>
            {
                hero = new GameObject("Hero").AddComponent<SkeletonAnimation>();
                Build.Add<LinkedMeshSample>(hero.gameObject, ("slotName", "cape"), ("parentAttachment", "cape_mesh"), ("atlasAsset", ScriptableObject.CreateInstance<AtlasAsset>()),
                    ("regionName", "cape_red"), ("anotherRegionForFun", "cape_blue"));
            });

            // The sample replaces the cape slot's attachment with a mesh linked to the default
            // skin's cape_mesh, drawn with the cape_red region.
            var linked = (MeshAttachment)hero.skeleton.FindSlot("cape").Attachment;
            Assert.Same(hero.skeleton.data.defaultSkin.GetAttachment(hero.skeleton.FindSlotIndex("cape"), "cape_mesh"), linked.ParentMesh);
            Assert.Equal(("New Linked Mesh", "cape_red"), (linked.Name, ((AtlasRegion)linked.RendererObject).name));
            // By 2.1 seconds of run time the linked mesh has been switched to the second region.
            Engine.Run(2.1f);
            Assert.Equal("cape_blue", ((AtlasRegion)linked.RendererObject).name);
        }
    }
}
