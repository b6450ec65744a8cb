/*
 * Checks AvatarManager on the scene that Scene.Start builds, after Start alone, after ChangeMesh,
 * and after SetBone followed by ChangeMesh. Each test builds its own scene objects. Expected
 * values come from Scene's models: model 0's Face0 and Body0, model 1's Hair0011, and model 1's
 * Hips height of 1.2.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class, run in turn: AvatarManager keeps its instance in a static field.
public class AvatarManagerTests
{
    /// <summary>
    /// Looks only among direct children, so a part must sit right under owner.
    /// </summary>
    private static SkinnedMeshRenderer Part(Transform owner, string partName)
    {
        return owner.Find(partName).GetComponent<SkinnedMeshRenderer>();
    }

    [Fact]
    public void StartDressesTheAvatarAndHandsItToTheCharacter()
    {
        AvatarManager manager = Scene.Start(true);
        Character character = manager.characterRoot.GetComponent<Character>();
        Transform avatar = manager.targetAvatar.transform;

        // Expects only these three meshes on the active avatar: Face and Body from model 0, Hair
        // from model 1, and the target's Own part no longer listed.
        Assert.Equal(new[] { "Face0", "Body0", "Hair0011" }, avatar.GetComponentsInChildren<SkinnedMeshRenderer>().Select(part => part.sharedMesh.name));
        Assert.Same(manager.characterRoot.transform, avatar.parent);
        Assert.Equal(180, avatar.localEulerAngles.y);
        Assert.Same(avatar, character.characterTrans);
        Assert.Same(avatar.GetComponent<Animator>(), character.animator);
        Assert.Same(manager, AvatarManager.Instance);
    }

    [Fact]
    public void StartCopiesATargetThatIsNotActive()
    {
        AvatarManager manager = Scene.Start(false);
        Transform avatar = manager.characterRoot.GetComponent<Character>().characterTrans;

        // With the target inactive, Character must get a separate avatar, built without Own, while
        // the target keeps its part.
        Assert.NotSame(manager.targetAvatar.transform, avatar);
        Assert.Null(avatar.Find("Own"));
        Assert.NotNull(Part(manager.targetAvatar.transform, "Own"));
    }

    [Fact]
    public void ChangeMeshTakesTheModelsMeshOnTheAvatarsOwnBones()
    {
        AvatarManager manager = Scene.Start(true);
        Transform avatar = manager.targetAvatar.transform;
        SkinnedMeshRenderer model = Part(manager.sourceObjs[1].transform, "Body");

        manager.ChangeMesh("Body", "1");

        // Model 1's Body also uses Tail, which the avatar's skeleton lacks: its place is null.
        SkinnedMeshRenderer body = Part(avatar, "Body");
        Assert.Same(model.sharedMesh, body.sharedMesh);
        Assert.Equal(model.materials, body.materials);
        // Skip(1) drops Root itself, leaving Hips, Spine and Head; the appended null is Body's
        // fourth slot.
        Assert.Equal(avatar.Find("Root").GetComponentsInChildren<Transform>().Skip(1).Append(null), body.bones);
        Assert.Same(body.bones[0], body.rootBone);
    }

    [Fact]
    public void SetBoneReplacesTheSkeletonForPartsChangedAfter()
    {
        AvatarManager manager = Scene.Start(true);
        Transform avatar = manager.targetAvatar.transform;

        manager.SetBone(1);
        manager.ChangeMesh("Body", "1");

        Transform root = avatar.Find("Root");
        Assert.Equal(1.2f, root.Find("Hips").localPosition.y);
        // If model 1's skeleton, with its Tail, is in place, this list is Hips, Spine, Head, Tail,
        // which matches Body's bones with no null slot.
        Assert.Equal(root.GetComponentsInChildren<Transform>().Skip(1), Part(avatar, "Body").bones);
    }
}
