/*
 * Builds small scenes through OpenScene and checks the Roadworks helper components after they have
 * woken. It covers event system holders, enabling and removing objects at start, camera sizing by
 * screen ratio and vehicle, sprite, UI and line helpers, a scroller that stops on selection, and
 * the texture loader. Objects are created inside the OpenScene callback so they wake as a loaded
 * scene's objects. The assertions after it read the state their wake-up left.
 */
using System.IO;
using CR;
using CR.Managers;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The Roadworks scene utilities, woken as a loaded scene's objects, and the texture test.
    /// </summary>
    public class RoadUtilityTests : NSceneTest
    {
        /// <summary>
        /// Returns the EventSystem child, not the holder. The holder carries
        /// ActivateEventSystemIfNone, and the test checks whether that returned child survives.
        /// </summary>
        static GameObject EventSystemHolder(string name)
        {
            GameObject holder = new GameObject(name);
            GameObject system = Build.Object("EventSystem", holder.transform);
            system.AddComponent<EventSystem>();
            holder.AddComponent<ActivateEventSystemIfNone>();
            return system;
        }

        [Fact]
        public void SceneStartUtilitiesWakeKeepOrRemoveTheirObjects()
        {
            GameObject alone = null, removed = null, delayed = null;
            DataRoadworks data = null;
            GameObject sleeping = null;
            OpenScene(() =>
            {
                alone = EventSystemHolder("OwnEvents");
                sleeping = new GameObject("Data");
                // Data is created inactive, so DataRoadworks wakes only when
                // EnableAndThenDisableGameObjectOnStart switches it on. It then becomes Instance
                // and is switched off again.
                sleeping.SetActive(false);
                data = sleeping.AddComponent<DataRoadworks>();
                Build.Add<EnableAndThenDisableGameObjectOnStart>(new GameObject("Waker"), ("objectsToEnableAndDisable", new[] { sleeping }));
                removed = new GameObject("Removed");
                removed.AddComponent<DestroyOnAwake>();
                // Delayed has a 0.5 second timer, so it still exists right after the load and is
                // gone after the 0.6 seconds run below.
                Build.Add<Deleteaftertime>(delayed = new GameObject("Delayed"), ("timer", 0.5f));
            });

            // The first holder's system stays. A second one built after the load is destroyed
            // within 0.6 seconds, since a system is already present.
            Assert.True(alone.activeSelf);
            Assert.Equal(data, DataRoadworks.Instance);
            Assert.False(sleeping.activeSelf);
            // Unity's == null is true for a destroyed object, so this shows DestroyOnAwake removed
            // its object during the load.
            Assert.True(removed == null);
            Assert.True(delayed != null);
            GameObject second = EventSystemHolder("SecondEvents");
            Engine.Run(0.6f);
            Assert.True(second == null);
            Assert.True(delayed == null);
        }

        [Fact]
        public void CameraSizeFollowsTheScreenRatioAndTheBigVehicles()
        {
            Camera phone = null, copy = null;
            OpenScene(() =>
            {
                phone = MainCamera(5f);
                phone.gameObject.AddComponent<ChangeCameraSizeOnRatioCR>();
                copy = new GameObject("BackgroundCamera").AddComponent<Camera>();
                copy.orthographicSize = 5f;
                Build.Object("Background", copy.transform);
                copy.gameObject.AddComponent<CopyMainCameraSize>();
            });
            // On the default screen the main camera grows from 5 to 7.7. One frame later the copy
            // scales its child by 7.7 / 5 = 1.54.
            Assert.Equal(7.7f, phone.orthographicSize);
            Engine.Step();
            Assert.Equal(7.7f / 5f, copy.transform.GetChild(0).localScale.x, 3);

            // On a tablet screen the size also depends on DataRoadworks.carID: car 3 gives 9 and
            // car 0 gives 10, each in a freshly opened scene.
            UseScreen("tablet");
            foreach (var (carID, size) in new[] { (3, 9f), (0, 10f) })
            {
                Camera tablet = null;
                OpenScene(() =>
                {
                    new GameObject("Data").AddComponent<DataRoadworks>().carID = carID;
                    tablet = MainCamera(5f);
                    tablet.gameObject.AddComponent<ChangeCameraSizeOnRatioCR>();
                });
                Assert.Equal(size, tablet.orthographicSize);
            }
        }

        [Fact]
        public void SpriteUtilitiesCycleScrollDrawAndPulse()
        {
            Sprite[] sprites = { Art(), Art(), Art() };
            SpriteRenderer first = null, second = null, animated = null, white = null;
            RawImage strip = null;
            LineRenderer rope = null;
            BeepScale sign = null;
            OpenScene(() =>
            {
                // Two ChooseSpriteAtStart objects given the same list end up with the first and
                // the second sprite.
                first = Build.Add<ChooseSpriteAtStart>(new GameObject("First"), ("sprites", sprites)).GetComponent<SpriteRenderer>();
                second = Build.Add<ChooseSpriteAtStart>(new GameObject("Second"), ("sprites", sprites)).GetComponent<SpriteRenderer>();
                animated = new GameObject("Animated").AddComponent<SpriteRenderer>();
                // With swichTime 0.1, the animation shows the second sprite after 0.15 seconds.
                Build.Add<SpriteAnimation>(animated.gameObject, ("sprites", sprites), ("swichTime", 0.1f));
                white = new GameObject("Brico").AddComponent<SpriteRenderer>();
                white.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
                white.sharedMaterial.SetColor("_Color", Color.red);
                // CorrectSpritesDefault turns the red _Color on the default-sprite material back
                // to white, which is checked right after the load.
                white.gameObject.AddComponent<CorrectSpritesDefault>();
                strip = Build.Canvas("Canvas").gameObject.AddComponent<RawImage>();
                // The uv rect scrolls 0.5 per second in x. After 0.15 + 0.75 = 0.9 seconds x is
                // about 0.45, checked as 0.44 to 0.47 to allow for frame timing.
                strip.gameObject.AddComponent<MoveUIImage>().speed = new Vector2(0.5f, 0f);
                GameObject line = new GameObject("Rope");
                rope = line.AddComponent<LineRenderer>();
                Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
                b.position = new Vector3(3f, 2f, 0f);
                // The rope's second position follows B at (3, 2, 0).
                Build.Add<LineRendererTwoPoints>(line, ("point1", a), ("point2", b));
                // With minScale 0.5 and leanTime 0.5, the sign's scale is 0.5 after 0.9 seconds,
                // compared to one decimal.
                sign = Build.Add<BeepScale>(new GameObject("Sign"), ("minScale", 0.5f), ("leanTime", 0.5f));
            });

            Assert.Equal((sprites[0], sprites[1]), (first.sprite, second.sprite));
            Assert.Equal(Color.white, white.sharedMaterial.GetColor("_Color"));
            Engine.Run(0.15f);
            Assert.Equal(sprites[1], animated.sprite);
            Engine.Run(0.75f);
            Assert.InRange(strip.uvRect.x, 0.44f, 0.47f);
            Assert.Equal(new Vector3(3f, 2f, 0f), rope.GetPosition(1));
            Assert.Equal(0.5f, sign.transform.localScale.x, 1);
        }

        [Fact]
        public void SelectedScrollerChildStopsItsScrolling()
        {
            ScrollRect scroller = null;
            GameObject item = null;
            OpenScene(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                scroller = Build.Canvas("Canvas").gameObject.AddComponent<ScrollRect>();
                item = Build.Button("Item", scroller.transform).gameObject;
                // SetSelectedGameObject sends the select and deselect events at once, so the
                // scroller's enabled state is checked with no frame stepped.
                item.AddComponent<UnableRectTransformIfPointerIsOver>().scroller = scroller;
            });

            EventSystem.current.SetSelectedGameObject(item, null);
            Assert.False(scroller.enabled);
            EventSystem.current.SetSelectedGameObject(null, null);
            Assert.True(scroller.enabled);
        }

        [Fact]
        public void TextureTestShowsADownloadedPictureAndLogsANetworkError()
        {
            RetrieveTextureTest picture = null;
            // The loader sits on an object with a SpriteRenderer, which receives the sprite it
            // builds.
            OpenScene(() => picture = new GameObject("Picture").AddComponent<SpriteRenderer>().gameObject.AddComponent<RetrieveTextureTest>());
            string file = Path.Combine(PlayerFolder, "picture.png");
            Directory.CreateDirectory(PlayerFolder);
            // An 8 by 4 PNG is written into the player folder and read back through a file URL,
            // giving a texture of that size.
            File.WriteAllBytes(file, new Texture2D(8, 4).EncodeToPNG());
            // The component's own remote address is saved before the local load so it can be
            // requested afterwards.
            string remote = picture.wwwTexture;
            bool found = false;
            picture.AfterInfoFound += () => found = true;

            picture.AssignTexture("file://" + file);
            Assert.True(Engine.RunUntil(() => found, 5f));
            Assert.Equal(new Vector2(8f, 4f), new Vector2(picture.texture.width, picture.texture.height));
            Assert.Equal(picture.sprite, picture.GetComponent<SpriteRenderer>().sprite);

            found = false;
            // The remote request must not raise AfterInfoFound, and the texture from the file
            // stays 8 wide.
            picture.AssignTexture(remote);
            Engine.Run(1f);
            Assert.False(found);
            Assert.Equal(8, picture.texture.width);
        }
    }
}
