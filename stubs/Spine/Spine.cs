// Stand-in for the Spine runtime and its Unity integration (Spine, Spine.Unity,
// Spine.Unity.Modules.AttachmentTools): not the library; plain objects that hold what is set on
// them and draw nothing, so the game's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; }
        /// <summary>Sprite and material given by GetRemappedClone.</summary>
        public UnityEngine.Sprite Sprite { get; set; }
        public UnityEngine.Material Material { get; set; }
    }

    public class Skin
    {
        internal readonly Dictionary<(int, string), Attachment> Attachments = new Dictionary<(int, string), Attachment>();
        public Skin(string name) { Name = name; }
        public string Name { get; }
        public void AddAttachment(int slotIndex, string name, Attachment attachment) => Attachments[(slotIndex, name)] = attachment;
        public Attachment GetAttachment(int slotIndex, string name) => Attachments.TryGetValue((slotIndex, name), out var a) ? a : null;
    }

    public class SlotData
    {
        public SlotData(int index, string name) { Index = index; Name = name; }
        public int Index { get; }
        public string Name { get; }
    }

    public class SkeletonData
    {
        public List<SlotData> Slots { get; } = new List<SlotData>();
        public List<Skin> Skins { get; } = new List<Skin>();
        public Skin FindSkin(string name) => Skins.FirstOrDefault(s => s.Name == name);
        public int FindSlotIndex(string name) => Slots.FindIndex(s => s.Name == name);
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }
        public Skin Skin { get; private set; }
        public int FindSlotIndex(string name) => Data.FindSlotIndex(name);
        public void SetSkin(Skin skin) => Skin = skin;
        public void SetSkin(string name) => Skin = Data.FindSkin(name) ?? throw new ArgumentException("Skin not found: " + name, nameof(name));
        /// <summary>
        /// The body is empty in this stub; in Spine it puts every slot's attachment and color back
        /// to the setup pose.
        /// </summary>
        public void SetSlotsToSetupPose() { }
    }

    public class AnimationState
    {
        public float TimeScale { get; set; } = 1f;
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
        public SpineSkin(string path = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }

    public class AtlasAssetBase
    {
        public UnityEngine.Material[] materials = new UnityEngine.Material[0];
    }

    public class SkeletonDataAsset
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public SkeletonData skeletonData = new SkeletonData();
        /// <summary>
        /// Returns the held object and ignores the quiet flag; in Spine it loads and caches the
        /// data from the skeleton's JSON or binary file.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet) => skeletonData;
    }

    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        Skeleton _skeleton;
        public SkeletonDataAsset SkeletonDataAsset { get; set; } = new SkeletonDataAsset();
        public Skeleton skeleton => _skeleton ??= new Skeleton(SkeletonDataAsset.GetSkeletonData(true));
        public AnimationState AnimationState { get; } = new AnimationState();
        /// <summary>
        /// The body is empty here; in Spine this advances the animation state and applies it to the
        /// skeleton.
        /// </summary>
        public void Update(float deltaTime) { }
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentCloneExtensions
    {
        /// <summary>A copy of the attachment that shows the given sprite with the given material.</summary>
        public static Attachment GetRemappedClone(this Attachment o, UnityEngine.Sprite sprite, UnityEngine.Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false) =>
            new Attachment(o.Name) { Sprite = sprite, Material = sourceMaterial };
    }

    public static class SkinUtilities
    {
        public static void Clear(this Skin skin) => skin.Attachments.Clear();
    }

    public static class AtlasUtilities
    {
        /// <summary>
        /// The body is empty in this stub; in Spine it clears the textures and regions cached by
        /// repacking.
        /// </summary>
        public static void ClearCache() { }
    }
}
