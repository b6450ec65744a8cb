/*
 * Holds the avatar transform and Animator that AvatarManager's Start assigns.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public Transform characterTrans;
    public Animator animator;
}
