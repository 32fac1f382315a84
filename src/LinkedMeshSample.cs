/*
 * Sample Spine component that builds a linked mesh from an existing mesh attachment in a skeleton,
 * shows it in a slot, and two seconds later swaps its atlas region. Start runs as a coroutine, and
 * the nested helpers look up attachments and copy atlas region data into a MeshAttachment.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

using Mesh = UnityEngine.Mesh;

public class LinkedMeshSample : MonoBehaviour {

	SkeletonAnimation skeletonAnimation;

	[SpineSlot] public string slotName;

	[Header("Parent/Master Mesh")]
	[SpineSkin] public string skinOfParent;
	/// <summary>
	/// The editor picker for this attachment is limited to the slot named in slotName and to the
	/// current skin.
	/// </summary>
	[SpineAttachment(slotField: "slotName", currentSkinOnly: true)] public string parentAttachment;
	public AtlasAsset atlasAsset;
	[SpineAtlasRegion] public string regionName;

	[SpineAtlasRegion] public string anotherRegionForFun;

	[Header("New Linked Mesh")]
	public string linkedMeshName = "New Linked Mesh";

	IEnumerator Start () {
		skeletonAnimation = GetComponent<SkeletonAnimation>();

		// Find the parent from the current skeleton. The following
		// approach is generic, but it's verbose and error-prone.
		var parentMesh = LinkedMeshUtilities.FindAttachment(skeletonAnimation.skeleton, slotName, skinOfParent, parentAttachment) as MeshAttachment;
		// The cast yields null both when no attachment is found and when the attachment is not a
		// mesh, so Start stops without changing the slot.
		if (parentMesh == null) {
			Debug.LogError(parentAttachment + " in [" + skinOfParent + "] is not a MeshAttachment.");
			yield break;
		}

		// New approach
		var region = atlasAsset.GetAtlas().FindRegion(regionName);
		var newLinkedMesh = LinkedMeshUtilities.NewLinkedMeshAttachment(linkedMeshName, region, parentMesh);
		// Assigning the slot's attachment makes the slot display the new linked mesh.
		skeletonAnimation.skeleton.FindSlot(slotName).Attachment = newLinkedMesh;

		yield return new WaitForSeconds(2f);

		// Easily swap out the texture region without having to reload everything.
		// Note that each LinkedMeshUtilities.SetRegion call recalculates the UV coordinates.
		var region2 = atlasAsset.GetAtlas().FindRegion(anotherRegionForFun);
		LinkedMeshUtilities.SetRegion(newLinkedMesh, region2);
	}

	public static class LinkedMeshUtilities {

		public static Attachment FindAttachment (Skeleton skeleton, string slotName, string skinName, string attachmentName) {
			int slotIndex = skeleton.FindSlotIndex(slotName);
			// An empty skinName selects the skeleton's default skin.
			Skin skin = string.IsNullOrEmpty(skinName) ? skeleton.data.defaultSkin : skeleton.data.FindSkin(skinName);
			Attachment attachment = skin.GetAttachment(slotIndex, attachmentName);
			return attachment;
		}

		public static MeshAttachment NewLinkedMeshAttachment (string attachmentName, AtlasRegion region, MeshAttachment parentMesh, bool inheritDeform = true) {
			if (string.IsNullOrEmpty(attachmentName)) throw new System.ArgumentException("attachmentName can't be null or empty.", "attachmentName");
			if (region == null) throw new System.ArgumentNullException("region");
			if (parentMesh == null) throw new System.ArgumentNullException("parentMesh");

			var attachment = new MeshAttachment(attachmentName);
			// The UV update is skipped here; the single UpdateUVs call below runs once ParentMesh
			// is set.
			SetRegion(attachment, region, false);

			attachment.Path = attachmentName;
			// The color is set to opaque white, so the attachment is not tinted.
			attachment.r = 1;
			attachment.g = 1;
			attachment.b = 1;
			attachment.a = 1;

			attachment.InheritDeform = inheritDeform;
			attachment.ParentMesh = parentMesh;
			attachment.UpdateUVs();

			return attachment;
		}

		/// <summary>
		/// Copies every region field the mesh needs, including RendererObject, which holds the
		/// region itself; with updateUVs true, the UVs are rebuilt at once, so region swaps need no
		/// reload.
		/// </summary>
		public static void SetRegion (MeshAttachment attachment, AtlasRegion region, bool updateUVs = true) {
			attachment.RendererObject = region;
			attachment.RegionU = region.u;
			attachment.RegionV = region.v;
			attachment.RegionU2 = region.u2;
			attachment.RegionV2 = region.v2;
			attachment.RegionRotate = region.rotate;
			attachment.regionOffsetX = region.offsetX;
			attachment.regionOffsetY = region.offsetY;
			attachment.regionWidth = region.width;
			attachment.regionHeight = region.height;
			attachment.regionOriginalWidth = region.originalWidth;
			attachment.regionOriginalHeight = region.originalHeight;
			if (updateUVs) attachment.UpdateUVs();
		}
	}
}
