// The host's part of the example: the six scenes of the build list, as their scene files would hold them.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

public static partial class GameSetup
{
    /// <summary>What every scene has: the Loader first (only scene 0's moves on; the others make sure the managers
    /// exist), a camera, an EventSystem, the root for the scene's GameScene tagged "SceneManager" (before the canvas,
    /// so its Awake runs first) and the root "Canvas" whose child 0 "Screen" is the full-screen rect.</summary>
    static (GameObject manager, Transform screen) SceneBase(string background)
    {
        var loader = new GameObject("Loader").AddComponent<Loader>();
        var names = new[] { "adsManager", "backgroundMusic", "localizationManager", "moreGamesManger", "screenLoader", "settingsManager", "oneShotSound", "windowManager" };
        for (int i = 0; i < names.Length; i++) Set(loader, names[i], managers[i]);
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject manager = null;
        if (background != null) { manager = new GameObject("SceneManager"); manager.tag = "SceneManager"; }
        var canvas = CanvasRoot("Canvas", 0);
        var screen = Img("Screen", canvas.transform, 0, 0, 0, 0, background);
        Stretch(screen.gameObject);
        return (manager, screen.transform);
    }
    static T Tagged<T>(T c, string tag) where T : Component
    {
        c.gameObject.tag = tag;
        c.gameObject.AddComponent<BoxCollider2D>().size = ((RectTransform)c.transform).sizeDelta;
        return c;
    }
    static GameObject RateButton(Transform screen, float x, float y)
    {
        var holder = Node("RateUs", screen, x, y, 220, 120);
        var img = Img("RateUsButton", holder.transform, 0, 0, 220, 120, "CommonArt/btRate_en");
        var rate = img.gameObject.AddComponent<RateUsButton>();
        img.gameObject.AddComponent<Button>().onClick.AddPersistentListener(rate, "PressRateUsButton");
        img.gameObject.AddComponent<ClickSoundEvent>().eventName = "Click Button";
        return holder;
    }
    static Button MoreGamesBtn(Transform screen, float x, float y, UnityEngine.Object target)
    {
        var b = Btn("MoreGamesButton", screen, x, y, 240, 240, null, target, "PressMoreGamesButton");
        Add<MoreGamesButton>(b.gameObject, "moreGamesImage", b.GetComponent<Image>());
        return b;
    }
    static void Purchaser() => new GameObject("Purchaser", typeof(Purchaser));

    static void BuildSplash()
    {
        var (sm, screen) = SceneBase("UI/bg_splash");
        var splash = sm.AddComponent<CompanySplashManager>();
        screen.gameObject.AddComponent<Button>().onClick.AddPersistentListener(splash, "MoveToTheNextScreen");
        var letters = "PAZU".Select((l, i) => Clear(Img("letter" + l + "Full", screen, -240 + 160 * i, 300, 160, 200, "Splash/letter_" + l, false)).gameObject).ToArray();
        var cat = Img("Cat", screen, 204, -35, 420, 380, "Splash/CatAtlas/cat_peaking0001", false);
        Set(splash, "catImage", cat, "catPawsImage", Img("CatPaws", screen, 150, -200, 160, 90, "Splash/CatAtlas/cat_peaks_paws", false),
            "pawsTarget", Node("PawsTarget", screen, 150, -120).transform, "cateAtlas", Resources.Load<SpriteAtlas>("Splash/CatAtlas"),
            "screen", (RectTransform)screen, "letterPFull", letters[0], "letterAFull", letters[1], "letterZFull", letters[2], "letterUFull", letters[3]);
    }

    static void BuildHome()
    {
        var (sm, screen) = SceneBase("UI/bg_home");
        var home = sm.AddComponent<HomeManager>();
        var logo = Img("Logo", screen, 0, 520, 760, 420, "UI/logo", false);
        var presenter = Img("Presenter", screen, -250, -250, 520, 700, "UI/presenter", false);
        presenter.gameObject.AddComponent<TallScreenScaler>();
        var play = Btn("Play", screen, 240, -250, 360, 360, "UI/btPlay", home, "PressPlayButton");
        Add<TallScreenPositioner>(play.gameObject, "positionThin", new Vector2(0, -40), "positionVaryThin", new Vector2(0, -80));
        MoreGamesBtn(screen, 380, 160, home);
        Btn("fullPackButton", screen, 0, -760, 200, 200, "UI/btShop", home, "PressShopButton").gameObject.AddComponent<FullPackButton>();
        var parents = Btn("ForParents", screen, -440, 860, 160, 160, "UI/btParents", home, "PressForParentsButton");
        var rate = RateButton(screen, -230, 860);
        var exit = Btn("Exit", screen, -440, -840, 160, 160, "UI/btExit", null, null);
        exit.onClick.AddPersistentListener(exit.gameObject.AddComponent<AndroidDialog>(), "ShowDialog");
        Purchaser();
        Set(home, "forParentsButton", parents.gameObject, "rateUsButton", rate, "logo", logo.gameObject, "presenter", presenter.gameObject);
    }

    static void BuildSelect()
    {
        var (sm, screen) = SceneBase("UI/bg_select");
        var select = sm.AddComponent<SelectManager>();
        Txt("Title", screen, 0, 700, 900, 120, "choose_character");
        var album = Img("Album", screen, 0, -40, 1000, 1100, "UI/album", false);
        album.gameObject.AddComponent<TallScreenScaler>();
        for (int i = 1; i <= 6; i++)
        {
            float x = -320 + 320 * ((i - 1) % 3), y = i <= 3 ? 260 : -260;
            var b = Btn("Character" + i, album.transform, x, y, 300, 420, "UI/character_" + i, i <= 4 ? select : null, "SeletCharacter", i);
            if (i <= 4) continue;
            Lock(b.gameObject, "character", i, i == 5 ? IndicatorKind.Video : IndicatorKind.Ad);
            b.onClick.AddPersistentListener(b.GetComponent<PremiumItem>(), "OnClick");
        }
        var back = Btn("Back", screen, -440, 860, 160, 160, "UI/btBack", select, "BackScreen");
        var removeAds = Btn("fullPackButton", screen, 380, 700, 200, 140, "UI/btRemoveAds", select, "TapOnRemoveAds");
        removeAds.gameObject.AddComponent<FullPackButton>();
        Txt("Label", removeAds.transform, 0, -90, 300, 60, "remove_ads");
        Purchaser();
        Set(select, "backButton", back.gameObject, "album", album.gameObject, "soundEventName", "Select Character");
    }

    /// <summary>A slot on the character that an item fills (tagged, with a collider, image off until filled); the
    /// ones that can be dragged off again carry a DragSnapItem with an offset for every sprite number shipped.</summary>
    static Image Slot(string name, Transform character, string tag, float x, float y, float w, float h, int offsets = 0)
    {
        var img = Tagged(Img(name, character, x, y, w, h), tag);
        img.enabled = false;
        if (offsets == 0) return img;
        var o = new Index_Offset();
        for (int k = 1; k <= offsets; k++) o.Add(k, new Vector2(0, (k % 3 - 1) * 10));
        Add<DragSnapItem>(img.gameObject, "offsetsByIndex", o);
        return img;
    }
    static Image Placed(string name, Transform character, float x, float y, float w, float h)
    {
        var img = Tagged(Img(name, character, x, y, w, h), "Untagged");
        img.gameObject.AddComponent<DragDropItem>();
        img.gameObject.SetActive(false);
        return img;
    }

    /// <summary>GamePlay: the character (pivot at its top, children placed from its centre), the strip of panels, the
    /// dots, the buttons. Face expressions are host animation clips sending the Face's frame events over about 1 s.</summary>
    static void BuildGamePlay()
    {
        int n = PlayerPrefs.GetInt("character index", 1);
        var (sm, screen) = SceneBase("UI/bg_gameplay");
        var gm = sm.AddComponent<GamePlayManager>();
        var character = Node("Character", screen, 0, 750, 800, 1200);
        ((RectTransform)character.transform).pivot = new Vector2(0.5f, 1);
        var c = character.transform;
        Slot("wings", c, "Wings", 0, -150, 700, 500, 4);
        var hairsBack = Node("hairsBack", c, 0, 250, 440, 480);
        var body = Img("body", c, 0, -300, 520, 760);
        Slot("bottom", c, "DressBottom", 0, -480, 460, 420);
        Slot("top", c, "DressTop", 0, -260, 420, 300, 6);
        Slot("waist", c, "Waist", 0, -400, 360, 80);
        Slot("necklace", c, "Neckless", 0, -40, 200, 140, 6);
        var head = Tagged(Img("head", c, 0, 250, 440, 480), "Head");
        var skin = Img("headBackSkin", c, 0, 250, 440, 480);
        var white = Img("headBackWhite", c, 0, 240, 220, 80);
        var pupils = Img("pupils", c, 0, 240, 200, 60);
        pupils.gameObject.AddComponent<Pupils>();
        Tagged(Img("eyes", c, 0, 240, 220, 80), "Eyes").enabled = false;
        var face = Img("face", c, 0, 200, 300, 220);
        var brows = Img("eyebrows", c, 0, 310, 220, 60);
        Tagged(Clear(Img("eyeShadow", c, 0, 280, 260, 60)), "EyeShadow");
        Tagged(Clear(Img("eyelashes", c, 0, 250, 260, 70)), "Eyelashes");
        Tagged(Clear(Img("cheeks", c, 0, 170, 320, 90)), "Cheek");
        Tagged(Clear(Img("lips", c, 0, 110, 150, 75)), "Lips");
        Slot("earrings", c, "Earings", 0, 230, 300, 90, 6);
        Tagged(Img("hair", c, 0, 250, 520, 560, string.Format(GamePlayManager.hairColorItemsPath, "01", n), false), "Hair");
        var hairsFront = Node("hairsFront", c, 0, 250, 440, 480);
        var hat = Placed("hat", c, 0, 480, 360, 240);
        Placed("sunglasses", c, 0, 240, 300, 110);
        var drop = Node("DropArea", c, 0, 0, 800, 1200);
        drop.tag = "DropArea";
        drop.AddComponent<BoxCollider2D>().size = new Vector2(800, 1200);
        var animator = face.gameObject.AddComponent<Animator>();
        foreach (var (trigger, frames) in new[] { ("Surprised", 4), ("Happy", 4), ("Relaxing", 4), ("HairDry", 4) })
            animator.AddClip(trigger, Enumerable.Range(0, frames).Select(i => (i * 0.2f, trigger, (object)i)).Append((1f, "Idol", null)).ToArray());
        animator.AddClip("Idol", (0f, "Blink", 0), (0.1f, "Blink", 1), (0.2f, "Blink", 2), (0.3f, "Blink", 0));
        var faceScript = Add<Face>(face.gameObject, "faceAtlas", Resources.Load<SpriteAtlas>("GamePlay/FaceAtlas"), "face", face, "eyebrows", brows,
            "pupils", pupils, "headBack_white", white, "animationsJson", Resources.Load<TextAsset>("model/FaceAnimations"));

        var strip = Img("Strip", screen, 0, 0, W, 360, "UI/strip_bg");
        strip.rectTransform.anchorMin = strip.rectTransform.anchorMax = strip.rectTransform.pivot = new Vector2(0.5f, 0);
        var content = (RectTransform)Node("Content", strip.transform, 0, 0, W * PanelCount, 360).transform;
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0, 0.5f);
        var scroll = strip.gameObject.AddComponent<ScrollRect>();
        scroll.content = content; scroll.viewport = strip.rectTransform; scroll.horizontal = true; scroll.vertical = false;
        var dots = Node("Dots", screen, 0, -H / 2 + 390, W, 40);
        Grid(dots, 24, 12, PanelCount);
        var snap = Add<SnapScrollRect>(strip.gameObject, "itemCount", PanelCount, "scrollBarPoint", dotPrefab, "scrollBarPointsGrid", dots.transform,
            "leftSoundEvent", "Swipe Left", "rightSoundEvent", "Swipe Right");
        strip.gameObject.AddComponent<ContentTouchManager>();
        var home = Btn("Home", screen, -440, 860, 160, 160, "UI/btHome", gm, "HomeScreen");
        var camera = Btn("Camera", screen, 440, 860, 200, 200, "UI/btCamera", gm, "Snapshot");
        Btn("Categories", screen, -440, 540, 160, 160, "UI/btCategories", gm, "OpenCategoryWindow");
        Purchaser();
        Set(gm, "bg", screen.gameObject, "character", character, "body", body.gameObject, "screen", screen.gameObject, "headImage", head, "bodyImage", body,
            "pupilsImage", pupils, "faceImage", face, "headBackWhiteImage", white, "headBackSkinImage", skin, "itemsContent", content,
            "scrollPanel", strip.gameObject, "scrollRectSnap", snap, "panels", panels.ToArray(), "homeButton", home.gameObject,
            "cameraButton", camera.gameObject, "sprayParticles", particles["Spray"], "showerParticles", particles["Shower"],
            "scisorsParticles", particles["Scisors"], "hairDrayerParticles", particles["HairDrayer"], "face", faceScript,
            "changeHairShapeParticles", particles["ChangeHairShape"], "hairsBack", hairsBack.transform, "hairsFront", hairsFront.transform,
            "hairPrefab", hairPrefab, "hat", hat);
    }

    static void BuildSnapshot()
    {
        var (sm, screen) = SceneBase("UI/bg_snapshot");
        var snapshot = sm.AddComponent<SnapshotManager>();
        Txt("Title", screen, 0, 760, 900, 120, "well_done");
        var frame = Node("Frame", screen, 0, 60, 860, 1200);
        Img("Picture", frame.transform, 0, 0, 860, 1200, "UI/frame", false);
        Button Held(string name, float x, string sprite, string method)
        {
            var holder = Node(name + "Holder", screen, x, -800, 260, 260);
            holder.transform.localScale = new Vector3(0, 0, 1);
            return Btn(name, holder.transform, 0, 0, 260, 260, sprite, snapshot, method);
        }
        var snapButton = Held("SnapshotButton", 220, "UI/btSnapshot", "PressSnapshotButton");
        var again = Held("PlayAgainButton", -220, "UI/btPlayAgain", "PressPlayAginButton");
        var more = MoreGamesBtn(screen, 400, 620, snapshot);
        var rate = RateButton(screen, -400, 620);
        var white = Img("WhiteScreen", screen, 0, 0, 0, 0, "UI/white");
        Stretch(white.gameObject);
        white.gameObject.SetActive(false);
        Purchaser();
        Set(snapshot, "snapshotButton", snapButton.gameObject, "playAginButton", again.gameObject, "rateUsButton", rate, "whiteScreen", white.gameObject,
            "mainCanvas", screen.parent.GetComponent<Canvas>(), "vIcon", vIconPrefab, "frame", frame, "characterAnimFrame", frame.transform,
            "moreGamesButton", (RectTransform)more.transform, "vSoundName", "Success", "snapshotStartEvent", "Snapshot Start", "screen", screen);
    }
}
