/*
 * Binds the delivery UI's managers and controllers, and CustomerNote.Factory, whose method builds a
 * note's object tree (the prefab: blank placeholders, named as CustomerNote looks them up) under
 * StatusViewCanvas/ResizableCanvas and injects the note.
 */
namespace CatCafe.Injection
{
    using CatCafe.Data;
    using CatCafe.Managers;
    using CatCafe.UI;
    using CatCafe.UI.Delivery;
    using CatCafe.UI.Panel;
    using Spine;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    /// <summary>
    /// GameInstaller calls this with its own container, so these bindings live next to the game's
    /// managers.
    /// </summary>
    public static class DeliveryUIInstaller
    {
        /// <summary>The customer skeleton's slots; each slot's template attachment has its name.</summary>
        private static readonly string[] CustomerSlots = { "Head", "Hair", "Body", "Neck_A", "Neck_B" };

        public static void InstallBindings(DiContainer container)
        {
            container.Bind<PartLookupManager>().AsSingle();
            container.Bind<LocalizationManager>().AsSingle();
            container.Bind<SnapshotModeUIController>().AsSingle();
            container.Bind<WorldBounds>().AsSingle();
            // BuildMenuBar runs once, because AsSingle keeps the first panel it returns.
            container.Bind<MenuBarPanel>().FromMethod(BuildMenuBar).AsSingle();
            container.Bind<DeliveryRewardContainer>().FromNewComponentOnNewGameObject().AsSingle();
            // Each Create on CustomerNote.Factory runs BuildNote, so every note gets its own new
            // object tree.
            container.BindFactory<CustomerNote, CustomerNote.Factory>().FromMethod(BuildNote);
        }

        private static MenuBarPanel BuildMenuBar(DiContainer container)
        {
            GameObject menuBar = new GameObject("MenuBarPanel", typeof(RectTransform));
            menuBar.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f, 160f);
            // DontDestroyOnLoad keeps the single menu bar alive across scene loads such as logout
            // and recovery. The one bound instance therefore stays usable.
            Object.DontDestroyOnLoad(menuBar);
            return container.InstantiateComponent<MenuBarPanel>(menuBar);
        }

        private static CustomerNote BuildNote(DiContainer container)
        {
            // A path argument makes Find look for ResizableCanvas under a root named
            // StatusViewCanvas. If that canvas already exists, the note is placed there.
            GameObject canvas = GameObject.Find("StatusViewCanvas/ResizableCanvas");

            if (canvas == null)
            {
                // When the canvas is missing, the two-level path is built and a Canvas is added to
                // the inner object, so a second note finds it through Find.
                canvas = Child(new GameObject("StatusViewCanvas").transform, "ResizableCanvas");
                canvas.AddComponent<Canvas>();
            }

            // CustomerNote looks up its parts by these names and this nesting, so renaming or
            // moving any of them breaks the lookup.
            GameObject note = Child(canvas.transform, "CustomerNote");
            Transform contents = Child(note.transform, "Contents").transform;
            // The panel background is 500 by 400.
            Child<Image>(contents, "PanelBG").GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 400f);
            Child<Text>(contents, "ThankYou");
            Child<Image>(contents, "Ribbon");

            Transform polaroid = Child(contents, "Polaroid").transform;
            Child<Image>(polaroid, "PolaroidBacking");
            Transform polaroidInner = Child<Image>(polaroid, "PolaroidInner").transform;
            Child<RawImage>(polaroidInner, "RawImage");
            Child<Image>(polaroidInner, "FlashImage");
            Child<Image>(polaroidInner, "StaticImage");
            Child<Text>(polaroid, "Text");

            Transform infoArea = Child(contents, "InfoArea").transform;
            Child<Text>(infoArea, "CuddleTime");
            Child<Text>(Child(infoArea, "Timer").transform, "TimerText");

            Transform rewardArea = Child(contents, "RewardArea").transform;
            Child<Text>(rewardArea, "RewardText");
            Transform movingHeart = Child<Image>(rewardArea, "MovingHeart").transform;
            Child<Text>(movingHeart, "AmountText");
            Child<ParticleSystem>(movingHeart, "Particles");

            Transform catAndCustomerRoot = Child(note.transform, "CatAndCustomerRoot").transform;
            // The skeletons' data stands in for the art: a skin per cat, and for the customer one
            // slot per part slot with a template attachment in skin "1" and an atlas material.
            SkeletonData catData = Child<SkeletonAnimation>(catAndCustomerRoot, "CatAnimation").SkeletonDataAsset.skeletonData;

            // One skin is added per cat in CatsDB, named by the cat's ResourceTag, so any owned
            // cat has a skin to show.
            foreach (CatItemData cat in container.Resolve<DataManager>().CatsDB.Items)
                catData.Skins.Add(new Skin(cat.ResourceTag));

            SkeletonDataAsset customerAsset = Child<SkeletonAnimation>(catAndCustomerRoot, "CustomerAnimation").SkeletonDataAsset;
            // The customer atlas gets a single material using the Spine/Skeleton shader.
            customerAsset.atlasAssets = new[] { new AtlasAssetBase { materials = new[] { new Material(Shader.Find("Spine/Skeleton")) } } };
            Skin templateSkin = new Skin("1");

            foreach (string slot in CustomerSlots)
            {
                // The new slot's index is the count before adding it, so indices follow
                // CustomerSlots order, from Head at 0 to Neck_B at 4.
                customerAsset.skeletonData.Slots.Add(new SlotData(customerAsset.skeletonData.Slots.Count, slot));
                // Count - 1 is the index of the slot just added. Its attachment goes into skin "1"
                // under the slot's name and is also named after the slot.
                templateSkin.AddAttachment(customerAsset.skeletonData.Slots.Count - 1, slot, new Attachment(slot));
            }

            customerAsset.skeletonData.Skins.Add(templateSkin);
            Child<Camera>(catAndCustomerRoot, "CatCamera");

            // CustomerNote is added to the note root and injected from the container.
            return container.InstantiateComponent<CustomerNote>(note);
        }

        private static GameObject Child(Transform parent, string name)
        {
            // Every child gets a RectTransform for UI layout. Passing false to SetParent keeps the
            // child's local values instead of its world position.
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }

        private static T Child<T>(Transform parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }
    }
}
