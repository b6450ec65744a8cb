/*
 * Builds two source models and a target avatar, lets AvatarManager set them up, then changes the
 * avatar once per command-line argument. Scene.Start fills the manager's fields and calls its
 * non-public Start by reflection. Print reaches the avatar only through the Character on the
 * character root, whose characterTrans Start sets. Arguments apply in order, so each one sees the
 * changes made by the ones before it.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Plays the engine's part, then applies each argument and prints the avatar (see README).
Character character = Scene.Start(true).characterRoot.GetComponent<Character>();
Print("Start");
foreach (string arg in args)
{
    // Each argument must be name=value: Body=1 gives ChangeMesh("Body", "1"), bone=1 gives
    // SetBone(1), and a bone value that is not an integer makes int.Parse throw.
    string[] pair = arg.Split('=');
    if (pair[0] == "bone")
    {
        AvatarManager.Instance.SetBone(int.Parse(pair[1]));
    }
    else
    {
        AvatarManager.Instance.ChangeMesh(pair[0], pair[1]);
    }
    Print(arg);
}

void Print(string step)
{
    Transform avatar = character.characterTrans;
    Console.WriteLine($"after {step}: {avatar.name} under {avatar.parent.name}, turned {avatar.localEulerAngles.y} on Y, Hips at {avatar.Find("Root").Find("Hips").localPosition.y}");
    // Parts on inactive objects are left out, since includeInactive stays false.
    foreach (SkinnedMeshRenderer part in avatar.GetComponentsInChildren<SkinnedMeshRenderer>())
    {
        Console.WriteLine($"  {part.name}: mesh {part.sharedMesh.name}, materials {string.Join(" ", part.materials.Select(material => material.name))}, root {part.rootBone.name} at {part.rootBone.localPosition.y}, bones {string.Join(" ", part.bones.Select(bone => bone?.name ?? "none"))}");
    }
}

// The scene that the engine would load, and its call of Start.
public static class Scene
{
    public static AvatarManager Start(bool targetActive)
    {
        GameObject model1 = Model("1", 1.2f, "Face", "Body", "Hair001");
        SkinnedMeshRenderer body = model1.transform.Find("Body").GetComponent<SkinnedMeshRenderer>();
        // Only model 1's Body gets a Tail bone, a child of Hips that no other skeleton has; Append
        // builds a new array, so Face and Hair keep the shared three-bone array.
        body.bones = body.bones.Append(Bone(body.rootBone, "Tail")).ToArray();
        GameObject target = Model("", 1, "Own");
        target.name = "Avatar";
        target.AddComponent<Animator>();
        target.SetActive(targetActive);
        GameObject characterRoot = new GameObject { name = "CharacterRoot" };
        characterRoot.AddComponent<Character>();
        AvatarManager manager = new GameObject().AddComponent<AvatarManager>();
        manager.characterRoot = characterRoot;
        manager.targetAvatar = target;
        manager.sourceObjs = new[] { Model("0", 1, "Face", "Body", "Hair001"), model1 };
        // Start must be a non-public instance method, or GetMethod returns null and Invoke throws.
        typeof(AvatarManager).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
        return manager;
    }

    // A skeleton Root/Hips/Spine/Head and a part per name, its mesh named after it and id.
    private static GameObject Model(string id, float hipsHeight, params string[] parts)
    {
        GameObject model = new GameObject();
        Transform hips = Bone(Bone(model.transform, "Root"), "Hips");
        hips.localPosition = new Vector3 { y = hipsHeight };
        Transform spine = Bone(hips, "Spine");
        Transform[] bones = { hips, spine, Bone(spine, "Head") };
        foreach (string part in parts)
        {
            SkinnedMeshRenderer renderer = Bone(model.transform, part).gameObject.AddComponent<SkinnedMeshRenderer>();
            renderer.bones = bones;
            renderer.rootBone = hips;
            // Names join part and id, so model 1's Hair001 gets Hair0011.
            renderer.sharedMesh = new Mesh { name = part + id };
            renderer.materials = new[] { new Material { name = part + id } };
        }
        return model;
    }

    private static Transform Bone(Transform parent, string name)
    {
        Transform bone = new GameObject { name = name }.transform;
        bone.SetParent(parent);
        return bone;
    }
}
