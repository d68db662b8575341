/*
 * Tags a collider with its hit type and owning zombie.
 */
using UnityEngine;

public class ZombieColliderController : MonoBehaviour
{
    public HitType hitType;
    public ZombieMoveController zombieMoveController;
}
