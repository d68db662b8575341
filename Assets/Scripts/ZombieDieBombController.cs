/*
 * Damages the player when an object tagged Player enters this trigger, using the damage copied in
 * Start from the linked zombie controller.
 */
using UnityEngine;

public class ZombieDieBombController : MonoBehaviour
{
    public float dieBombDamage;

    public ZombieMoveController zombieMoveController;
    private void Start()
    {
        dieBombDamage = zombieMoveController.dieBombDamage;
    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            SoundManager.Instance.PlaySFX("std_player_hit");

            Common.InGameController.playerController.UpdatePlayerHp(dieBombDamage * -1f, zombieMoveController.zombieType);
        }
    }
}
