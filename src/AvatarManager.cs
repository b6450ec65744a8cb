/*
 * Builds a character whose body parts can be swapped at run time. InitData clones each source
 * prefab and keeps the clones hidden. It also sets up the target skeleton, removes its skinned
 * meshes and caches its bones. LoadData groups every source SkinnedMeshRenderer by name and gives
 * the target one empty renderer child per name. ChangeMesh copies a chosen source part's mesh,
 * materials and name-matched bones onto that child, and SetBone replaces the target's "Root"
 * skeleton with a copy from a source. Start must run InitData, LoadData and InitAvatar in that
 * order, because each step reads state the one before it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarManager : MonoBehaviour
{
    public GameObject characterRoot;
    public GameObject targetAvatar;
    public GameObject[] sourceObjs;

    private Transform[] sourceTrans;
    private Transform   targetTrans;
    private Transform[] targetBones;

    /// <summary>
    /// The outer key is the renderer's name and the inner key is the source index as text, such as
    /// "0" or "1". If two renderers in one source share a name, the Add in LoadData throws.
    /// </summary>
    private Dictionary<string, Dictionary<string, SkinnedMeshRenderer>> sourceData = new Dictionary<string, Dictionary<string, SkinnedMeshRenderer>>();
    private Dictionary<string, SkinnedMeshRenderer> targetData = new Dictionary<string, SkinnedMeshRenderer>();

    private static AvatarManager _instance;
    public static AvatarManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UnityEngine.Object.FindObjectOfType<AvatarManager>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Each row holds a part name and a source index string that InitAvatar applies at startup. For
    /// example, "Hair001","1" takes the hair from sourceObjs[1]. A row with no matching entry in
    /// sourceData throws KeyNotFoundException.
    /// </summary>
    private string[,] initStr = new string[3, 2] { { "Face", "0" }, { "Body", "0" }, { "Hair001", "1" } };

    void Start()
    {
        _instance = this;
        InitData();
        LoadData();
        InitAvatar();
    }
    void Update()
    {
    }
    private void InitData()
    {
        sourceTrans = new Transform[sourceObjs.Length];
        for (int i = 0; i < sourceObjs.Length; ++i)
        {
            GameObject ins = GameObject.Instantiate(sourceObjs[i]);
            sourceTrans[i] = ins.transform;
            ins.SetActive(false);
        }
        // An object that is inactive in the hierarchy is cloned first, so the stripping below
        // changes the clone. An active scene object is changed in place.
        if (targetAvatar.activeInHierarchy == false)
        {
            GameObject ins = GameObject.Instantiate(targetAvatar);
            targetTrans = ins.transform;
        }
        else
        {
            targetTrans = targetAvatar.transform;
        }
        var smrs = targetTrans.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        if (smrs != null && smrs.Length > 0)
        {
            for (int i = 0; i < smrs.Length; ++i)
            {
                // DestroyImmediate removes the objects at once, so the bone gathering below no
                // longer finds their transforms.
                GameObject.DestroyImmediate(smrs[i].gameObject);
            }
        }
        targetBones = targetTrans.GetComponentsInChildren<Transform>(true);
    }

    private void LoadData()
    {
        for (int i = 0; i < sourceTrans.Length; ++i)
        {
            SkinnedMeshRenderer[] smrs = sourceTrans[i].GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (SkinnedMeshRenderer smr in smrs)
            {
                //Take the object which has the matching skinned mesh renderers
                if (!sourceData.ContainsKey(smr.name))
                {
                    GameObject ins = new GameObject();
                    ins.name = smr.name;
                    ins.transform.SetParent(targetTrans);
                    targetData.Add(smr.name, ins.AddComponent<SkinnedMeshRenderer>()); //Create new skinned mesh renderer in target data
                    sourceData.Add(smr.name, new Dictionary<string, SkinnedMeshRenderer>()); // Create skinned mesh renderer dictionary in source data
                }
                // "" + i yields the index string that ChangeMesh expects as partNum.
                sourceData[smr.name].Add("" + i, smr); 
            }

        }
    }

    /// <summary>
    /// Both the target and the chosen source must have a direct child named "Root". Refreshing
    /// targetBones makes later ChangeMesh calls bind to the new skeleton.
    /// </summary>
    public void SetBone(int modelIndex)
    {
        Transform root = targetTrans.Find("Root");
        GameObject ins = GameObject.Instantiate(sourceTrans[modelIndex].Find("Root").gameObject);
        // The clone takes the old name, not "Root(Clone)", so a later Find("Root") still succeeds.
        ins.name = root.name;

        ins.transform.parent = targetTrans;
        ins.transform.localPosition = Vector3.zero;
        ins.transform.localEulerAngles = Vector3.zero;
        ins.transform.localScale = Vector3.one;

        // The old skeleton is destroyed only after the replacement is attached.
        GameObject.DestroyImmediate(root.gameObject);

        targetBones = ins.GetComponentsInChildren<Transform>(true);

        // Rebind makes the Animator look up the newly created bone transforms.
        targetTrans.GetComponent<Animator>().Rebind();
    }

    public void ChangeMesh(string partName, string partNum)
    {
        SkinnedMeshRenderer source = sourceData[partName][partNum];
        List<Transform> bones = new List<Transform>();
        Transform root = null;
        // Bones are matched by name, in source.bones order, so the array lines up with the source
        // mesh; a missing bone stays null. root stays null if no target transform has the source
        // root bone's name.
        foreach (Transform sourceBone in source.bones)
        {
            Transform match = null;
            foreach (Transform targetBone in targetBones)
            {
                if (root == null && targetBone.name == source.rootBone.name)
                {
                    root = targetBone;
                }
                if (sourceBone.name == targetBone.name)
                {
                    match = targetBone;
                    break;
                }
            }
            bones.Add(match);
        }
        // Every part is keyed by name, so assigning to targetData[partName] replaces the part
        // currently shown.
        targetData[partName].rootBone = root;
        targetData[partName].bones = bones.ToArray();
        targetData[partName].materials = source.materials;
        targetData[partName].sharedMesh = source.sharedMesh;
    }

    private void InitAvatar()
    {
        // GetLength(0) counts the rows, which is 3 here.
        int count = initStr.GetLength(0);
        for (int i = 0; i < count; ++i)
        {
            ChangeMesh(initStr[i, 0], initStr[i, 1]);
        }

        // Moves the target under characterRoot at its origin and at unit scale, then turns it to
        // 180 degrees about Y while keeping its X and Z angles.
        targetTrans.parent = characterRoot.transform;
        targetTrans.localPosition = Vector3.zero;
        targetTrans.localScale = Vector3.one;
        Vector3 euler = targetTrans.localEulerAngles;
        euler.y = 180;
        targetTrans.localEulerAngles = euler;

        // characterRoot must carry a Character component and the target an Animator, or these
        // lines fail.
        characterRoot.GetComponent<Character>().characterTrans = targetTrans;
        characterRoot.GetComponent<Character>().animator = targetTrans.GetComponent<Animator>();
    }
}
