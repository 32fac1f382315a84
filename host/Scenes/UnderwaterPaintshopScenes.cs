using DORVEVO;
using DORVEVO.Constants;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The Underwater paintshop (part H): "Underwater_Paintshop" with its controller, the costume and
    /// sticker lists and their item prefabs, the confirm and back buttons; the submarine's look (body,
    /// sticker and door renderers) and the other-games icon, both built into part F's title.
    /// </summary>
    public static class UnderwaterPaintshopScenes
    {
        public static void Register()
        {
            Engine.RegisterScene(SceneNames.Paintshop, BuildPaintshop);
        }

        /// <summary>
        /// The submarine's look, on the player object: the renderers under its body that its costume and
        /// sticker are drawn with.
        /// </summary>
        public static PlayerCustomization SubmarineLook(GameObject player, Transform body)
        {
            return Add<PlayerCustomization>(player, ("bodyRenderer", Object("Body", body).AddComponent<SpriteRenderer>()),
                ("detailRenderer", Object("Sticker", body).AddComponent<SpriteRenderer>()),
                ("doorRenderer", Object("Door", body).AddComponent<SpriteRenderer>()));
        }

        /// <summary>
        /// The title's other-games icon and the panel it opens.
        /// </summary>
        public static void OtherGames(Transform canvas)
        {
            Button icon = Button("OtherGamesIcon", canvas);
            icon.gameObject.AddComponent<GATitleScreenOtherGamesLogCU>();
            Add<DisplayOtherGames>(icon.gameObject, ("OtherGamePanel", Rect("OtherGamesPanel", canvas).gameObject), ("IconButton", icon));
        }

        static void BuildPaintshop()
        {
            SceneCamera(8f);

            Canvas canvas = Canvas("PaintshopCanvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            Add<PaintshopController>(canvas.gameObject,
                ("confirmButton", Button("ConfirmButton", canvas.transform)),
                ("goBackButton", Button("GoBackButton", canvas.transform)),
                ("productBoughtParticles", Object("BoughtParticles", canvas.transform).AddComponent<ParticleSystem>()),
                ("productSelectedParticles", Object("SelectedParticles", canvas.transform).AddComponent<ParticleSystem>()),
                ("selectedSprite", Art("item_selected")), ("notSelectedSprite", Art("item_not_selected")),
                ("costumesUIScrollLooper", Scroller("Costumes", canvas.transform, 250f)), ("costumesUIPrefab", Item("CostumeItem")),
                ("detailsUIScrollLooper", Scroller("Stickers", canvas.transform, -250f)), ("detailsUIPrefab", Item("StickerItem")));
        }

        // A looping list across the screen; the scene file's own items are replaced when it opens.
        static UIScrollLooper Scroller(string name, Transform parent, float y)
        {
            RectTransform view = Rect(name, parent);
            view.sizeDelta = new Vector2(1920f, 300f);
            view.anchoredPosition = new Vector2(0f, y);
            RectTransform content = Rect("Content", view);
            Rect("EditorItem", content);
            BasicGridLayout grid = Add<BasicGridLayout>(content.gameObject, ("cellSize", new Vector2(250f, 250f)), ("spacing", new Vector2(50f, 0f)));
            ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
            scroll.content = content;
            return Add<UIScrollLooper>(view.gameObject, ("scrollRect", scroll), ("gridLayout", grid));
        }

        // An item of a list: its frame (the button's image), the costume or sticker picture and the
        // star of a new unlock; locked items are greyed.
        static PaintshopUICustomizationElement Item(string name)
        {
            return Engine.Prefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                Image frame = go.AddComponent<Image>();
                go.AddComponent<Button>().targetGraphic = frame;
                Add<PaintshopUICustomizationElement>(go, ("buttonImage", frame),
                    ("imageRenderer", Rect("Picture", go.transform).gameObject.AddComponent<Image>()),
                    ("star", Rect("Star", go.transform).gameObject.AddComponent<Image>()),
                    ("notBoughtElementColor", new Color(0.3f, 0.3f, 0.3f, 1f)), ("notBoughtButtonColor", new Color(0.6f, 0.6f, 0.6f, 1f)));
            }).GetComponent<PaintshopUICustomizationElement>();
        }

        static Sprite Art(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
