using System.Linq;
using CR;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class RoadScratchTests : RoadTest
    {
        readonly ITestOutputHelper output;
        public RoadScratchTests(ITestOutputHelper output) { this.output = output; }

        static string[] Blocks() => Map.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.name.Replace("(Clone)", "") + "@" + t.position.x).OrderBy(n => n).ToArray();
        [Fact]
        public void Scratch3()
        {
            OpenRoad(-1, 2);
            output.WriteLine("T " + Truck.transform.position.x + " " + string.Join(",", Blocks()));
            PlaceTruck(100f);
            for (int i = 0; i < 30; i++) { Engine.Step(); output.WriteLine("T " + Truck.transform.position.x + " " + string.Join(",", Blocks())); }
            PlaceTruck(30f);
            for (int i = 0; i < 30; i++) { Engine.Step(); output.WriteLine("T " + Truck.transform.position.x + " " + string.Join(",", Blocks())); }
        }

        [Fact]
        public void Scratch4()
        {
            OpenRoad(-1, -1);
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) { var sc = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i); output.WriteLine("scene " + sc.name + " " + sc.buildIndex + " roots " + string.Join(",", sc.GetRootGameObjects().Select(g => g.name))); }
            PlaceTruck(25001f);
            Engine.Run(0.5f);
            Engine.Run(3f);
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) { var sc = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i); output.WriteLine("scene " + sc.name + " " + sc.buildIndex + " roots " + string.Join(",", sc.GetRootGameObjects().Select(g => g.name))); }
            output.WriteLine("truck " + (Truck == null ? "null" : Truck.transform.position.ToString()) + " loading " + ELLEDEX.ScenesManager.Instance.IsLoadingScene + " fading " + ELLEDEX.ScenesManager.Instance.IsFading);
            foreach (var l in Engine.Errors) output.WriteLine("ERR " + l);
        }

        [Fact]
        public void Scratch5()
        {
            OpenGarage();
            ELLEDEX.ScenesManager.Instance.FadeAndLoadSceneAddressable(CR.Constants.Scenes.Carwash);
            Assert.True(Engine.RunUntil(() => Settled(CR.Constants.Scenes.Carwash), 10f));
            var shower = Find<ShowerController>();
            Pointer.Down(Screen(new Vector3(6f, -3f, 0f)));
            for (int i = 0; i < 12; i++) { Engine.Run(0.25f); output.WriteLine("drops " + shower.rainMaker.animate + " " + Engine.Get(shower.rainMaker, "dropCount") + " " + ((System.Collections.ICollection)Engine.Get(shower.rainMaker, "freeDrops")).Count + " " + string.Join(" ", Object.FindObjectsOfType<SpawnedDrop>().Take(3).Select(d => d.transform.position + "/" + d.GetComponent<SpriteRenderer>().bounds.size))); }
            foreach (var l in Engine.Errors) output.WriteLine("ERR " + l);
            OpenScene2();
        }
        void OpenScene2()
        {
            ELLEDEX.ScenesManager.Instance.FadeAndLoadSceneAddressable(CR.Constants.Scenes.Fireworks);
            Assert.True(Engine.RunUntil(() => Settled(CR.Constants.Scenes.Fireworks), 10f));
            for (int i = 0; i < 12; i++) { Engine.Run(0.25f); output.WriteLine("plat " + GameObject.Find("Platform0").transform.position + " " + GameObject.Find("Platform0").GetComponent<PlatformSound>().distToGround + " " + GameObject.Find("Platform0").GetComponent<PlatformSound>().alreadyPlayed); }
        }

        [Fact]
        public void Scratch2()
        {
            OpenGarage();
            UnityEngine.StandIn.UIClick.Click(Find<SecondMenuCarSelector>().cityButton.gameObject);
            Assert.True(Engine.RunUntil(() => Settled("Roadworks_Game") && CR.Managers.DataRoadworks.GetCar() != null, 10f));
            output.WriteLine("gfv " + ELLEDEX.UIManager.GetFullVersionTools.canvasGroup.gameObject.activeInHierarchy + " " + ELLEDEX.UIManager.GetFullVersionTools.canvasGroup.alpha);
            output.WriteLine("fp " + ELLEDEX.UIManager.ForParentsTools.canvasGroup.gameObject.activeInHierarchy + " " + ELLEDEX.UIManager.ForParentsTools.canvasGroup.alpha);
            output.WriteLine("pp " + ELLEDEX.UIManager.PopupTools.PopupPanel.canvasGroup.gameObject.activeInHierarchy + " " + ELLEDEX.UIManager.PopupTools.PopupPanel.canvasGroup.alpha);
            output.WriteLine("allowed " + CR.Managers.BlockingCanvasRoadworksManager.ColliderIsAllowed());
            CR.Managers.DataRoadworks.GetCar().transform.position = new Vector3(-3f, -2f, 0f);
            GameObject house = new GameObject("PaintshopHouse") { layer = 17 };
            house.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            var entrance = house.AddComponent<LoadSceneOnClickCR>();
            entrance.checkInapForPopup = true;
            Engine.Step(2);
            var pos = Screen(house.transform.position + new Vector3(0.8f, 0.8f, 0f));
            output.WriteLine("screen " + pos + " cam " + Camera.main.transform.position + " " + Camera.main.name + " n " + Object.FindObjectsOfType<Camera>().Length);
            foreach (var c in Physics2D.OverlapPointAll(house.transform.position + new Vector3(0.8f, 0.8f, 0f))) output.WriteLine("col " + c.name + " " + c.gameObject.layer);
            Pointer.Down(pos);
            Engine.Step(2);
            var tm = CR.Managers.TouchManagerCR.Instance;
            output.WriteLine("touches " + tm.currentTouches.Count + " " + (tm.currentTouches.Count > 0 ? tm.currentTouches[0].interactableSelected + " " + tm.currentTouches[0].touchPos : ""));
            Pointer.Up();
            Engine.Step(3);
            output.WriteLine("parents " + ELLEDEX.UIManager.Instance.ParentsVerificator.gameObject.activeInHierarchy);
        }

        [Fact]
        public void Scratch()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            OpenRoad(3, 1);
            output.WriteLine("open " + sw.ElapsedMilliseconds);
            foreach (Transform b in Map.transform) output.WriteLine(b.name + " " + b.position);
            output.WriteLine("truck " + Truck.transform.position + " grounded " + Truck.isGrounded + " map " + Map.SelectedMap.name + " cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
            Hold(0.9f, 3f);
            output.WriteLine("truck " + Truck.transform.position + " moveDir " + Truck.moveDir + " dir " + Truck.dirSpeed + " cam " + Camera.main.transform.position);
            output.WriteLine("t " + sw.ElapsedMilliseconds);
            foreach (var l in Engine.Errors) output.WriteLine("ERR " + l);
            foreach (var l in Engine.Log.Skip(System.Math.Max(0, Engine.Log.Count - 40))) output.WriteLine("LOG " + l);
        }
    }
}
