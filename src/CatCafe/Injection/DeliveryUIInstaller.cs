/*
 * Binds the delivery UI's managers and controllers, and CustomerNote.Factory, whose method builds a
 * note's object tree (the prefab: blank placeholders, named as CustomerNote looks them up) under
 * StatusViewCanvas/ResizableCanvas and injects the note.
 */
namespace CatCafe.Injection
{
    using CatCafe.Managers;
    using CatCafe.UI;
    using CatCafe.UI.Delivery;
    using CatCafe.UI.Panel;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public static class DeliveryUIInstaller
    {
        public static void InstallBindings(DiContainer container)
        {
            container.Bind<PartLookupManager>().AsSingle();
            container.Bind<LocalizationManager>().AsSingle();
            container.Bind<SnapshotModeUIController>().AsSingle();
            container.Bind<WorldBounds>().AsSingle();
            container.Bind<MenuBarPanel>().FromMethod(BuildMenuBar).AsSingle();
            container.Bind<DeliveryRewardContainer>().FromNewComponentOnNewGameObject().AsSingle();
            container.BindFactory<CustomerNote, CustomerNote.Factory>().FromMethod(BuildNote);
        }

        private static MenuBarPanel BuildMenuBar(DiContainer container)
        {
            GameObject menuBar = new GameObject("MenuBarPanel");
            menuBar.AddComponent<RectTransform>().sizeDelta = new Vector2(1080f, 160f);
            Object.DontDestroyOnLoad(menuBar);
            return container.InstantiateComponent<MenuBarPanel>(menuBar);
        }

        private static CustomerNote BuildNote(DiContainer container)
        {
            GameObject canvas = GameObject.Find("StatusViewCanvas/ResizableCanvas");

            if (canvas == null)
            {
                canvas = Child(new GameObject("StatusViewCanvas").transform, "ResizableCanvas");
                canvas.AddComponent<Canvas>();
            }

            GameObject note = Child(canvas.transform, "CustomerNote");
            Transform contents = Child(note.transform, "Contents").transform;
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
            Child<SkeletonAnimation>(catAndCustomerRoot, "CatAnimation");
            Child<SkeletonAnimation>(catAndCustomerRoot, "CustomerAnimation");
            Child<Camera>(catAndCustomerRoot, "CatCamera");

            return container.InstantiateComponent<CustomerNote>(note);
        }

        private static GameObject Child(Transform parent, string name)
        {
            GameObject child = new GameObject(name);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(parent, false);
            return child;
        }

        private static T Child<T>(Transform parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }
    }
}
