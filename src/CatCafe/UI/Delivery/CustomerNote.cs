/*
 * Shows a thank-you note for a finished cuddle session and pays out its heart reward. The nested
 * Factory copies the session's customer parts, cat, customer name, reward and time onto a new
 * note. Zenject injection finds the child widgets by name. SetupNote either loads a static cat
 * portrait (low graphics mode) or builds a Spine custom skin for the customer, renders cat and
 * customer once through an offscreen camera and shows that picture on the polaroid.
 * DoCollectionAnimation pops the note in, spawns the heart collectible, scales the note away and
 * calls Kill, which frees the skin and destroys the note and its world collectible.
 */
namespace CatCafe.UI.Delivery
{
    using CatCafe.Behaviours;
    using CatCafe.Data;
    using CatCafe.Enums;
    using CatCafe.Instances;
    using CatCafe.Managers;
    using CatCafe.UI.Panel;
    using DG.Tweening;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Talbefen.Extensions;
    using Spine;
    using Spine.Unity;
    using Spine.Unity.Modules.AttachmentTools;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class CustomerNote : UIBehaviour
    {
        /// <summary>
        /// Names the skeleton skin whose attachments act as templates; SetCustomerSkin clones them
        /// and remaps each clone onto a loaded part sprite.
        /// </summary>
        [Spine.Unity.SpineSkin("", "", true, false)]
        private readonly string _templateAttachmentSkin = "1";

        public string CustomerCelebrationAnimation = "Idle";
        public string CatCelebrationAnimation = "Idle";
        public float HeartSpeed = 5f;
        public float BounceSpeed = 5f;

        private Transform _contents;
        private Transform _catAndCustomerRoot;
        private GameObject _panelBG;
        private Text _thankYouText;
        private Transform _polaroid;
        private Transform _infoArea;
        private Transform _rewardArea;
        private SkeletonAnimation _customerAnimation;
        private SkeletonAnimation _catAnimation;
        private Camera _catAndCustomerCam;
        private Image _bonusRibbon;

        private Image _staticImage;
        /// <summary>
        /// Offscreen target created in SetRenderTexturesOnCameras. SetSkins releases it after the
        /// pixels have been copied into a Texture2D.
        /// </summary>
        private RenderTexture catRT;

        private RawImage _rawImage;
        private Image _flashImage;
        private Image _movingHeartImage;
        private Text _cuddleTimeText;
        private Text _rewardText;
        private Text _timerText;
        private Text _amountText;
        private Text _polaroidFooterText;
        private List<CustomerComponentInstance> _customerComponents;
        private string _customerName;
        private CatInstance _catInstance;
        public CollectibleBehaviour noteBehaviour = null;

        public bool ShouldDisplayBonusRibbon = false;
        public bool CustomerSkinLoaded = false;

        /// <summary>
        /// Set by Factory.Create from the collectible's CurrencyAmount. It is cast to long when the
        /// heart collectible is created, so any fraction is dropped: 12.7 becomes 12 hearts.
        /// </summary>
        private float amountToReward;

        private TimeSpan _timeTaken;

        private WorldManager _worldManager;
        private DataManager _dataManager;
        private PartLookupManager _partLookupManager;
        private AudioManager _audioManager;
        private MenuBarPanel _menuPanel;
        private LocalizationManager _localizationManager;
        private CollectibleManager _collectibleManager;
        private ResourceManager _resourceManager;
        private SnapshotModeUIController _snapshotModeManager;


        /// <summary>
        /// True once the low-graphics portrait path has run. RunPolaroidAnimation uses it to choose
        /// whether StaticImage or RawImage fades in.
        /// </summary>
        private bool _staticPortraitLoaded = false;
        /// <summary>
        /// Bundle IDs of customer parts still loading. Each load callback removes its ID, and
        /// SetCustomerSkin waits until the list is empty or its frame limit runs out.
        /// </summary>
        private List<string> _loadingAssets = new List<string>();
        private Material _sourceMaterial;

        /// <summary>
        /// Skin assembled from remapped attachment clones. An existing one is reused, and it is
        /// cleared in SetSkins and Kill.
        /// </summary>
        private Skin _customSkin;

        /// <summary>
        /// Set to true by either loading path. DoCollectionAnimation falls back to the static
        /// portrait while it is false, and RunPolaroidAnimation keeps the flash image up until it
        /// turns true.
        /// </summary>
        public bool FinishedLoading = false;

        //Player Pref setting decides whether to disable CatAndCustomer root for use on low performance devices
        private bool _useLowGraphicsLoading = false;

        /// <summary>
        /// Zenject calls this with the note's dependencies, and several of the injected parameters
        /// are not stored. It subscribes to the snapshot events so the note hides while a snapshot
        /// is taken; OnDestroy removes both handlers. GetReferences runs here, so the child lookups
        /// are in place before Start.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager, DataManager dataManager, PartLookupManager partLookupManager, InventoryManager inventoryManager, AudioManager audioManager, MenuBarPanel menuPanel, LocalizationManager localizationManager, CollectibleManager collectibleManager, CustomerManager customerManager, WorldBounds worldBounds, ResourceManager resourceManager, SnapshotModeUIController snapshotModeManager)
        {
            this._worldManager = worldManager;
            this._dataManager = dataManager;
            this._partLookupManager = partLookupManager;
            this._audioManager = audioManager;
            this._menuPanel = menuPanel;
            this._localizationManager = localizationManager;
            this._collectibleManager = collectibleManager;
            this._resourceManager = resourceManager;
            this._snapshotModeManager = snapshotModeManager;

            this._snapshotModeManager.OnSnapshotReady += HandleSnapshotReady;
            this._snapshotModeManager.OnSnapshotComplete += HandleSnapshotComplete;

            this.GetReferences();
        }

        /// <summary>
        /// Each lookup depends on the prefab's child names and paths, so the prefab must keep
        /// matching these strings.
        /// </summary>
        private void GetReferences()
        {
            this._contents = this.transform.SearchForNamedChild("Contents");
            this._panelBG = this._contents.SearchForNamedChild("PanelBG").gameObject;
            this._thankYouText = this._contents.SearchForNamedChild<Text>("ThankYou");
            this._polaroid = this._contents.SearchForNamedChild("Polaroid");
            this._infoArea = this._contents.SearchForNamedChild("InfoArea");
            this._rewardArea = this._contents.SearchForNamedChild("RewardArea");

            this._rawImage = this._polaroid.SearchForNamedChild<RawImage>("PolaroidInner/RawImage");
            this._flashImage = this._polaroid.SearchForNamedChild<Image>("PolaroidInner/FlashImage");
            this._staticImage = this._polaroid.SearchForNamedChild<Image>("PolaroidInner/StaticImage");
            this._movingHeartImage = this._rewardArea.SearchForNamedChild<Image>("MovingHeart");
            // The amount text sits under the moving heart, so it moves with the heart when
            // DoCollectionAnimation reparents it.
            this._amountText = this._movingHeartImage.transform.SearchForNamedChild<Text>("AmountText");
            this._cuddleTimeText = this._infoArea.SearchForNamedChild<Text>("CuddleTime");
            this._rewardText = this._rewardArea.SearchForNamedChild<Text>("RewardText");
            this._polaroidFooterText = this._polaroid.SearchForNamedChild<Text>("Text");

            this._catAndCustomerRoot = this.transform.SearchForNamedChild("CatAndCustomerRoot");
            this._catAnimation = this._catAndCustomerRoot.SearchForNamedChild<SkeletonAnimation>("CatAnimation");
            this._customerAnimation = this._catAndCustomerRoot.SearchForNamedChild<SkeletonAnimation>("CustomerAnimation");
            this._catAndCustomerCam = this._catAndCustomerRoot.SearchForNamedChild<Camera>("CatCamera");

            Transform timer = this._infoArea.SearchForNamedChild("Timer");
            this._timerText = timer.SearchForNamedChild<Text>("TimerText");

            this._bonusRibbon = this._contents.SearchForNamedChild<Image>("Ribbon");
        }

        /// <summary>
        /// The capture camera stays off until SetRenderTexturesOnCameras turns it on for a single
        /// render. In low graphics mode the cat and customer rig is disabled and Update stops
        /// moving it; otherwise both skeletons are frozen.
        /// </summary>
        private void Start()
        {
            this._catAndCustomerCam.gameObject.SetActive(false);
            this.SetFontColours();

            if (PlayerPrefs.GetInt("LowGraphicsMode") == 1)
            {
                this._catAndCustomerRoot.gameObject.SetActive(false);
                this._useLowGraphicsLoading = true;
            }
            else
            {
                this.SetupCatAndCustomer();
            }
        }

        private void Update()
        {
            // Skipped in low graphics mode. The null check covers the frames after
            // SetRenderTexturesOnCameras has destroyed the rig, since Unity compares destroyed
            // objects as equal to null.
            if (!this._useLowGraphicsLoading && this._catAndCustomerRoot != null)
            {
                this.UpdateCatAndCustomerRootPositions();
            }
        }

        private void UpdateCatAndCustomerRootPositions()
        {
            // Position far away on X so it's basically out of camera range, then update the Y to the transform position
            // so that it's not sharing the exact same space as another customer note. I don't know why offscreen renders
            // seem to share space but this seems to work around it.

            Vector2 viewportTopLeft = new Vector2(-1500 - (this.transform.GetSiblingIndex() * 100), -1500f);
            // For sibling index 2 the screen point is (-1700, -1500). Converting it through the
            // main camera every frame keeps the rig off screen even when the camera moves.
            this._catAndCustomerRoot.position = Camera.main.ScreenToWorldPoint(viewportTopLeft);
        }

        private void SetFontColours()
        {
            // One colour from ColourReference is given to all five texts through the chained
            // assignment below.
            Color brownColor = ColourReference.GetColour(ColourEnum.BrownColourText);

            this._rewardText.color = 
            this._cuddleTimeText.color = 
            this._thankYouText.color = 
            this._timerText.color = 
            this._polaroidFooterText.color = brownColor;
        }

        /// <summary>
        /// Zeroes the scale of the contents and the background so DoCollectionAnimation can pop
        /// them in. The bonus ribbon is shown only when the factory flagged it, and portrait
        /// loading starts here. The instant argument makes SetCustomerSkin skip its per-component
        /// frame waits. This must run after Factory.Create, because the portrait and the texts read
        /// the cat, reward and time set there.
        /// </summary>
        public void SetupNote(bool instant = false)
        {
            this._contents.transform.localScale = Vector3.zero;
            this._panelBG.transform.localScale = Vector3.zero;

            this._bonusRibbon.gameObject.SetActive(false);

            if (ShouldDisplayBonusRibbon)
            {
                this._bonusRibbon.gameObject.SetActive(true);
            }

            // Reads the same PlayerPrefs flag as Start, so both methods take the same path.
            if (PlayerPrefs.GetInt("LowGraphicsMode") == 1)
            {
                this.SetStaticImage();
            }
            else
            {
                this.StartSetSkins(instant);
            }

            this.SetTexts();
        }

        /// <summary>
        /// Plays the note at the given collectible's position. The timeline is: swoosh in, 0.5s
        /// scale up, 0.75s pause, show the heart, 0.6s pause, spawn the heart collectible, 2.3s
        /// hold, swoosh out, 0.5s scale down, then Kill. That comes to about 4.65s in all.
        /// </summary>
        public void DoCollectionAnimation(CollectibleInstance collectibleInstance)
        {
            // If the Spine path has not finished, this switches to the static portrait so the
            // polaroid has an image and FinishedLoading becomes true.
            if(!FinishedLoading)
            {
                SetStaticImage();
            }

            // The note starts at the collectible's position. RepositionPanel then tweens it inward
            // if the panel would cross a screen edge or the menu bar.
            this.transform.position = collectibleInstance.Behaviour.transform.position;
            this.RepositionPanel();
            this.StartPolaroidAnimation();
            Sequence mySequence = DOTween.Sequence();

            mySequence.OnStart(() => 
            {
                this._audioManager.PlaySFX(AudioEvent.SwooshIn);

            });

            mySequence.Append(this._contents.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
            // Join runs the background scale at the same time as the contents scale instead of
            // after it.
            mySequence.Join(this._panelBG.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack)); 

            mySequence.AppendInterval(0.75f);

            mySequence.AppendCallback(() => 
            {
                this._movingHeartImage.gameObject.SetActive(true);
                // Reparenting to the note root takes the heart out of the reward area's hierarchy.
                // With the default world-position-stays behaviour, it keeps its current on-screen
                // spot.
                this._movingHeartImage.transform.SetParent(this.transform);
            });

            mySequence.AppendCallback(this.TriggerTimerAndHeartNumberUpdate);

            mySequence.AppendInterval(0.6f);

            mySequence.AppendCallback(() => 
            {
                this._audioManager.PlaySFX(AudioEvent.CollectHearts);
                this._movingHeartImage.gameObject.GetComponentInChildren<ParticleSystem>().Play();
                // The float reward is truncated to whole hearts. The new collectible carries the
                // delivered collectible's cat ID and is drawn on the UIFrontEffects layer.
                CollectibleBehaviour col = this._collectibleManager.CreateCollectible(Currency.Hearts, (long)this.GetAmountToAward(), this._movingHeartImage.transform.position, true, true);
                col.CollectibleInstance.CatID = collectibleInstance.CatID;
                col.gameObject.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "UIFrontEffects";
                col.gameObject.GetComponentInChildren<ParticleSystemRenderer>().sortingLayerName = "UIFrontEffects";

                col.PutAmountTextOverImage();

                Color imageColor = this._movingHeartImage.color;
                // The leftover heart image is dimmed to 20% opacity while the spawned collectible
                // takes over.
                imageColor.a = 0.2f;
                this._movingHeartImage.color = imageColor;

                // Don't display the heart image number, it gets covered by the note
                this._movingHeartImage.GetComponentInChildren<Text>().gameObject.SetActive(false);
            });

            mySequence.AppendInterval(2.3f);

            mySequence.AppendCallback(() => 
            {
                this._audioManager.PlaySFX(AudioEvent.SwooshOut);

            });
            mySequence.Append(this.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack)); 

            // Kill destroys this object, so it has to be the final step of the sequence.
            mySequence.AppendCallback(Kill); 
        }

        /// <summary>
        /// Call this function to create the collectible without going through the animation process
        /// i.e. loading into game screen.
        /// </summary>
        public void CreateCollectibleWithoutAnimationPlaying()
        {
            CollectibleBehaviour col = this._collectibleManager.CreateCollectible(Currency.Hearts, (long)this.GetAmountToAward(), this._movingHeartImage.transform.position, true, true);
            // Here the cat ID comes from the cat the factory resolved, not from a collectible
            // instance.
            col.CollectibleInstance.CatID = this._catInstance.ItemID;
            col.gameObject.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "UIFrontEffects";
            col.gameObject.GetComponentInChildren<ParticleSystemRenderer>().sortingLayerName = "UIFrontEffects";

            col.PutAmountTextOverImage();

            // Removes the note's collectible from the world data and then destroys its object.
            // This note itself is not destroyed here.
            this._worldManager.RemoveCollectibleFromWorld(noteBehaviour.CollectibleInstance);

            if (noteBehaviour != null && noteBehaviour.gameObject != null)
            {
                Destroy(noteBehaviour.gameObject);
            }
        }

        /// <summary>
        /// Renders the cat and customer rig once into a 256x256 render texture with a 16-bit depth
        /// buffer. While that target is active, ReadPixels copies the pixels into a Texture2D,
        /// which the polaroid then shows. Clearing RenderTexture.active and the camera target
        /// afterwards stops later renders from drawing into it. The rig is destroyed at the end, so
        /// this can run only once per note. SetSkins releases catRT later.
        /// </summary>
        public void SetRenderTexturesOnCameras()
        {
            int size = 256;
            this._catAndCustomerCam.gameObject.SetActive(true);
            
            this.catRT = new RenderTexture(size, size, 16, RenderTextureFormat.ARGB32);
            this.catRT.Create();
            this._catAndCustomerCam.targetTexture = this.catRT;
            this._catAndCustomerCam.Render();
            RenderTexture.active = catRT;
            Texture2D catTexture = new Texture2D(size, size, TextureFormat.ARGB32, false);
            catTexture.ReadPixels(new Rect(0, 0, size, size), 0, 0);
            catTexture.Apply();
            RenderTexture.active = null;
            this._catAndCustomerCam.targetTexture = null;

            this._rawImage.texture = catTexture;

            Destroy(this._catAndCustomerRoot.gameObject);
        }

        /// <summary>
        /// A time scale of zero holds both skeletons still, so the single capture does not depend
        /// on animation playback.
        /// </summary>
        private void SetupCatAndCustomer()
        {
            this._customerAnimation.AnimationState.TimeScale = 0;
            this._catAnimation.AnimationState.TimeScale = 0;
        }

        /// <summary>
        /// The footer joins the cat's localized name and the customer name with " &amp; ". The
        /// timer shows the session time in TimeManager's friendly format.
        /// </summary>
        private void SetTexts()
        {
            this._amountText.text = amountToReward.ToString();
            this._polaroidFooterText.text = this._localizationManager.GetString((this._catInstance.Data as CatItemData).Name) + " & " + this._customerName;
            this._timerText.text = TimeManager.GetFriendlyTimeString(this._timeTaken, true);

            if(_timeTaken == TimeSpan.Zero)
            {
                Debug.Log("TimeSpan is Zero");
            }
        }

        /// <summary>
        /// Loads the cat's portrait by its ResourceTag into the static image. The note is marked as
        /// loaded as soon as the request is made.
        /// </summary>
        private void SetStaticImage()
        {
            // Low Gfx mode - i.e. load a single static image of the cat and display that.
            this._catAndCustomerRoot.gameObject.SetActive(false);

            CatItemData catData = this._dataManager.CatsDB.GetByID(this._catInstance.ItemID);
            this._staticImage.gameObject.SetActive(true);
            this._resourceManager.GetCatPortraitIntoImage(catData.ResourceTag, this._staticImage);
            this._staticPortraitLoaded = true;
            FinishedLoading = true;
        }

        private void StartSetSkins(bool instant)
        {
            StartCoroutine(this.SetSkins(instant));
        }

        /// <summary>
        /// Order matters here. The customer skin is built first; then the cat skin is set by its
        /// ResourceTag, the slots are reset and both skeletons are updated with zero delta so the
        /// new attachments apply. One frame passes before the capture. About 0.1s later the custom
        /// skin and the render texture are freed, and unused assets and the atlas cache are
        /// cleared.
        /// </summary>
        private IEnumerator SetSkins(bool instant)
        {
            yield return StartCoroutine(this.SetCustomerSkin(instant));
            CatItemData catData = this._dataManager.CatsDB.GetByID(this._catInstance.ItemID);
            this._catAnimation.skeleton.SetSkin(catData.ResourceTag);

            this._customerAnimation.skeleton.SetSlotsToSetupPose();
            this._catAnimation.skeleton.SetSlotsToSetupPose();
            this._customerAnimation.Update(0f);
            this._catAnimation.Update(0f);

            yield return null;

            this.SetRenderTexturesOnCameras();

            yield return new WaitForSeconds(0.1f);

            if (this._customSkin != null)
                Spine.Unity.Modules.AttachmentTools.SkinUtilities.Clear(this._customSkin);
            catRT.Release();

            Resources.UnloadUnusedAssets();
            AtlasUtilities.ClearCache();
        }

        /// <summary>
        /// For each customer part, this looks up the part data and, if the part has no mixes, fills
        /// default mixes from the part type's slot and attachment lists. It then requests each
        /// non-empty resource sprite into its mix. After waiting up to 2000 frames for the loads,
        /// it clones each template attachment with its mix sprite into the custom skin and applies
        /// that skin. Afterwards the mix sprites and the component list are dropped.
        /// </summary>
        public IEnumerator SetCustomerSkin(bool instant)
        {
            var skeleton = this._customerAnimation.skeleton;

            _sourceMaterial = this._customerAnimation.SkeletonDataAsset.atlasAssets[0].materials[0];

            _customSkin = _customSkin ?? new Skin("custom skin");

            Skin templateSkin = skeleton.Data.FindSkin( _templateAttachmentSkin );

            // A part of type Shirts tagged DRESSSHIRT switches the neck. Neck_A mixes are skipped
            // for collared shirts, and Neck_B mixes are skipped otherwise.
            bool collaredNeck = false;

            foreach(CustomerComponentInstance component in this._customerComponents)
            {
                PartItemData partItemData = this._partLookupManager.GetPartDataForID(component.PartID);
                PartTypeToMixesData partTypeToMixesData = this._partLookupManager.GetResourcesForPartType(partItemData.Type);

                if (partItemData.Type == "Shirts" && partItemData.Tags.Contains("DRESSSHIRT"))
                    collaredNeck = true;

                if (partTypeToMixesData.SlotValues.Length != partTypeToMixesData.AttachmentValues.Length)
                {
                    Debug.LogErrorFormat("Data error: Slot Values length must be equivalent to Attachment Values length. PartTypeToMixes ID: {0}", partTypeToMixesData.ID);
                }

                // Default mixes pair SlotValues[i] with AttachmentValues[i], so two slot values
                // produce two mixes.
                if (component.Mixes.Count < 1)
                {
                    for (int i = 0; i < partTypeToMixesData.SlotValues.Length; i++)
                    {
                        component.Mixes.Add(new CustomerPartMixInstance(partTypeToMixesData.SlotValues[i], partTypeToMixesData.AttachmentValues[i]));
                    }
                }

                // Mix i loads Resources[i]. An empty resource string leaves that mix without a
                // sprite, and the mix is skipped when the skin is built.
                for (int i = 0; i < component.Mixes.Count; i++)
                {
                    if(i >= partItemData.Resources.Length)
                    {
                        Debug.LogErrorFormat("Component Overflow on: {0}", partItemData.Alias);
                    }

                    if (partItemData.Resources[i] != "")
                    {
                        // The ID is recorded before the request, so a callback that returns the
                        // same ID clears it from the pending list.
                        _loadingAssets.Add(this._resourceManager.GetCustomerPartBundleID(partItemData.Path, partItemData.Resources[i]));
                        this._resourceManager.GetCustomerPartIntoCustomerPartMixInstance(partItemData.Path, partItemData.Resources[i], component.Mixes[i], (string loadedAssetID) =>
                        {
                            _loadingAssets.Remove(loadedAssetID);
                        });
                    }
                }
                
            }

            // Waits one frame per step while loads are pending; at 60 frames a second, 2000 frames
            // is about 33 seconds. After that the skin is built from whatever sprites have
            // arrived.
            const int timeout = 2000;
            for (int i = timeout; _loadingAssets.Any() && i > 0; i--)
            {
                yield return null;
            }

            foreach (var component in this._customerComponents)
            {
                foreach (var mix in component.Mixes)
                {
                    if (mix.sprite == null || ( mix.slot == "Neck_A" && collaredNeck ) || ( mix.slot == "Neck_B" && !collaredNeck ))
                        continue;

                    // The mix key names the attachment in the template skin for that slot. If the
                    // template has no such attachment, the mix is skipped.
                    var slotIndex = skeleton.FindSlotIndex( mix.slot );
                    var particularCustomizableSlotAttachment = templateSkin.GetAttachment( slotIndex, mix.key );

                    if (particularCustomizableSlotAttachment == null)
                        continue;
                    // Copies the template attachment onto the loaded sprite using the first
                    // material of the skeleton's first atlas.
                    var remappedClone = particularCustomizableSlotAttachment.GetRemappedClone(mix.sprite, _sourceMaterial, true, true, false);
                    _customSkin.AddAttachment( slotIndex, mix.key, remappedClone );
                }

                // Unless instant is set, yields a frame after each component to spread the cloning
                // work across frames.
                if (!instant)
                    yield return 0;
            }

            skeleton.SetSkin(_customSkin);
            foreach (var component in this._customerComponents)
            {
                foreach (var mix in component.Mixes)
                {
                    // Drops the mixes' references to the loaded sprites before unused assets are
                    // unloaded below.
                    mix.SetSprite( null);
                }
            }

            this._customerComponents = null;

            AtlasUtilities.ClearCache();

            skeleton.SetSlotsToSetupPose();
            this._customerAnimation.Update(0f);

            Resources.UnloadUnusedAssets();

            this.CustomerSkinLoaded = true;
            FinishedLoading = true;
            yield return 0;
        }

        private void TimerCallback(float newTime)
        {
            this._timeTaken = TimeSpan.FromSeconds(newTime);
        }

        public void TriggerTimerAndHeartNumberUpdate()
        {
            StartCoroutine(RunTimerAndHeartNumberUpdate());
        }

        private IEnumerator RunTimerAndHeartNumberUpdate()
        {
            yield return 0;
        }

        /// <summary>
        /// Returns the reward set by the factory unchanged. Callers cast it to long.
        /// </summary>
        public float GetAmountToAward()
        {
            return this.amountToReward;
        }

        /// <summary>
        /// Moves the note to the end of its siblings so it draws last, then clamps it on screen in
        /// viewport units (0 to 1). Half the background size and the menu bar height are scaled by
        /// the canvas scale factor and converted to viewport fractions. A note that crosses the
        /// left, right or top edge, or dips below the menu bar, is moved just inside. For example,
        /// with a half-width of 0.2 and the note at x = 0.1, xMin is -0.1, so x becomes 0.2.
        /// </summary>
        private void RepositionPanel()
        {
            gameObject.transform.SetAsLastSibling();

            Vector2 screenPosition = transform.position;
            Camera cam = UnityEngine.Camera.main;
            // Requires an object at StatusViewCanvas/ResizableCanvas that carries a Canvas
            // component.
            Canvas screenCanvas = GameObject.Find("StatusViewCanvas/ResizableCanvas").GetComponent<Canvas>();

            // Convert HP Menu Bar height from canvas pixel height to screen pixel height
            Rect menuBarRect = this._menuPanel.GetComponent<RectTransform>().rect;
            float menuBarHeightInCanvasPixels = menuBarRect.height * screenCanvas.scaleFactor;
            Vector2 menuBarScreenHeight = cam.ScreenToViewportPoint(new Vector2(0f, menuBarHeightInCanvasPixels));

            // Get the screen pixel height usage of the Customer Note panel
            Rect panelBGRect = _panelBG.GetComponent<RectTransform>().rect;
            float panelWidth = (panelBGRect.width / 2.0f) * screenCanvas.scaleFactor;
            float panelHeight = (panelBGRect.height / 2.0f) * screenCanvas.scaleFactor;
            Vector2 panelSize = new Vector2(panelWidth, panelHeight);
            Vector2 panelScreenSize = cam.ScreenToViewportPoint(panelSize);

            Vector2 noteViewportPos = cam.WorldToViewportPoint(screenPosition);

            float xMin = noteViewportPos.x - panelScreenSize.x;
            float xMax = noteViewportPos.x + panelScreenSize.x;
            float yMin = noteViewportPos.y - panelScreenSize.y;
            float yMax = noteViewportPos.y + panelScreenSize.y;

            float newXPosition = noteViewportPos.x;
            float newYPosition = noteViewportPos.y;

            if (xMin < 0)
                newXPosition = panelScreenSize.x;

            if (xMax > 1)
                newXPosition = 1 - panelScreenSize.x;

            if (yMin < menuBarScreenHeight.y)
                newYPosition = menuBarScreenHeight.y + panelScreenSize.y;

            if (yMax > 1)
                newYPosition = 1 - panelScreenSize.y;

            // Converts back to world space only when a clamp changed a coordinate; otherwise the
            // original position is kept.
            if ( Math.Abs(newXPosition - noteViewportPos.x) > Mathf.Epsilon || Math.Abs(newYPosition - noteViewportPos.y) > Mathf.Epsilon )
                screenPosition = cam.ViewportToWorldPoint(new Vector3(newXPosition, newYPosition, 0));

            transform.DOMove(screenPosition, 0.2f);
        }

        public void StartPolaroidAnimation()
        {
            StartCoroutine(this.RunPolaroidAnimation());
        }

        /// <summary>
        /// Sets the polaroid frame, the active portrait and every polaroid text to zero alpha, then
        /// waits 0.45s. It then fades them in over 0.45s while sliding the polaroid from (-61,35)
        /// to (-57,-19). The flash image is not in the fade list; it stays until loading finishes
        /// and then fades out over 0.4s.
        /// </summary>
        private IEnumerator RunPolaroidAnimation()
        {
            float animationDuration = 0.45f;

            var imagesToFade = new List<Image>();
            
            var polaroidImages = this._polaroid.GetComponentsInChildren<Image>();

            foreach (var image in polaroidImages)
            {
                // Create a list of images that need to fade in, including and excluding the portrait image
                // alphas depending on whether a custom skin is being used
                if(image.name == "RawImage")
                {
                    // If it's a custom skin, fade this in later too
                    if (!this._staticPortraitLoaded)
                    {
                        imagesToFade.Add(image);
                    }
                    else
                    {
                        // Otherwise just leave this inactive
                        image.gameObject.SetActive(false);
                    }
                }
                
                // StaticImage fades in only in low graphics mode; otherwise its alpha is left
                // unchanged.
                if(image.name == "StaticImage" && this._staticPortraitLoaded)
                {
                    imagesToFade.Add(image);
                }

                if(image.name == "PolaroidBacking" || image.name == "PolaroidInner")
                {
                    imagesToFade.Add(image);
                }
            }

            var childTexts = this._polaroid.GetComponentsInChildren<Text>();

            var mySequence = DOTween.Sequence();

            foreach (var image in imagesToFade)
            {
                var newColor = image.color;
                newColor.a = 0f;
                image.color = newColor;
            }

            foreach (var text in childTexts)
            {
                var newColor = text.color;
                newColor.a = 0f;
                text.color = newColor;
            }

            yield return new WaitForSeconds(animationDuration);

            foreach (var image in imagesToFade)
            {
                image.DOFade(1,animationDuration);
            }

            foreach (var text in childTexts)
            {
                text.DOFade(1,animationDuration);
            }

            _polaroid.transform.localPosition = new Vector2(-61,35);

            mySequence.Append(this._polaroid.DOLocalMove(new Vector2(-57,-19), animationDuration).SetEase(Ease.OutSine));

            // Polls once per frame. On the static path FinishedLoading is already true, so the
            // flash fades out at once.
            while (!this.FinishedLoading) { yield return 0; }
            
            // When the cat/customer are loaded and resized, fade out the flash image
            this._flashImage.DOFade(0, 0.4f);
        }

        /// <summary>
        /// Hides the note while a snapshot is taken so it does not appear in the picture.
        /// </summary>
        public void HandleSnapshotReady()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The fullCafe flag is ignored; the note is shown again after either kind of snapshot.
        /// </summary>
        public void HandleSnapshotComplete(bool fullCafe)
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Removes the handlers added in Initialise so the snapshot controller does not keep
        /// calling a destroyed note.
        /// </summary>
        public void OnDestroy()
        {
            this._snapshotModeManager.OnSnapshotReady -= HandleSnapshotReady;
            this._snapshotModeManager.OnSnapshotComplete -= HandleSnapshotComplete;
        }

        /// <summary>
        /// Ends the note. It clears the custom skin, stops any loading or polaroid coroutines and
        /// removes the note from the collectible manager's list. It then destroys the world
        /// collectible and this object (Unity defers the destruction to the end of the frame),
        /// clears the atlas cache and forces a garbage collection.
        /// </summary>
        public void Kill()
        {
            // Clean up the custom skin
            if (this._customSkin != null)
            {
                Spine.Unity.Modules.AttachmentTools.SkinUtilities.Clear(this._customSkin);
                this._customSkin = null;
            }

            this.StopAllCoroutines();
            this._collectibleManager.CustomerNotes.Remove(this);

            if (this.noteBehaviour != null)
                Destroy(this.noteBehaviour.gameObject);

            Destroy(this.gameObject);
            AtlasUtilities.ClearCache();
            GC.Collect();
        }

        /// <summary>
        /// The fields are set after base.Create, so injection and GetReferences run before the
        /// session data exists. Start runs later, before the note's first Update.
        /// </summary>
        public class Factory : Factory<CustomerNote>
        {
            private WorldManager _worldManager;

            [Inject]
            public void Initialise(WorldManager worldManager)
            {
                this._worldManager = worldManager;
            }

            public CustomerNote Create(CollectibleInstance collectableInstance)
            {
                CustomerNote customerNote = base.Create();

                customerNote._customerComponents = collectableInstance.CustomerComponents;
                // The cat is resolved from the world by the collectible's CatID; the portrait, the
                // footer and the no-animation collectible all read it.
                customerNote._catInstance = this._worldManager.GetCatForItemID(collectableInstance.CatID);
                customerNote._customerName = collectableInstance.CustomerName;
                customerNote.amountToReward = collectableInstance.CurrencyAmount;
                // The as cast leaves noteBehaviour null if the behaviour is not a
                // CollectibleBehaviour, and Kill checks for null before destroying it.
                customerNote.noteBehaviour = collectableInstance.Behaviour as CollectibleBehaviour;
                customerNote._timeTaken = collectableInstance._timeTaken;

                customerNote.ShouldDisplayBonusRibbon = collectableInstance.ShouldDisplayBonusRibbon;

                return customerNote;
            }
        }
    }
}
