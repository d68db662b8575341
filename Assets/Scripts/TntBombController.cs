/*
 * Plays a three-stage TNT explosion. TntBomb sets isBomb and starts BombStart. BombStart shows the
 * three tntBomb objects, then at bombSpeed-second intervals activates effect 0, 1 and 2 in each of
 * the left, center and right arrays, playing an explosion sound each time. After a final wait it
 * hides everything and clears isBomb. Every array needs at least three elements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TntBombController : MonoBehaviour
{
    public GameObject[] tntBomb;
    public GameObject[] tntBomb_Effect_Left;
    public GameObject[] tntBomb_Effect_Center;
    public GameObject[] tntBomb_Effect_Right;

    public bool isBomb;

    /// <summary>
    /// Seconds between stages. The default of 3 keeps isBomb true for about 9 seconds.
    /// </summary>
    public float bombSpeed = 3f;

    public void TntBomb()
    {
        isBomb = true;
        StartCoroutine(BombStart());
    }

    IEnumerator BombStart()
    {
        tntBomb[0].SetActive(true);
        tntBomb[1].SetActive(true);
        tntBomb[2].SetActive(true);

        SoundManager.Instance.PlaySFX("std_tnt_explosive");

        tntBomb_Effect_Left[0].SetActive(true);
        tntBomb_Effect_Center[0].SetActive(true);
        tntBomb_Effect_Right[0].SetActive(true);
        yield return new WaitForSeconds(bombSpeed);

        SoundManager.Instance.PlaySFX("std_tnt_explosive");
        tntBomb_Effect_Left[1].SetActive(true);
        tntBomb_Effect_Center[1].SetActive(true);
        tntBomb_Effect_Right[1].SetActive(true);
        yield return new WaitForSeconds(bombSpeed);

        SoundManager.Instance.PlaySFX("std_tnt_explosive");
        tntBomb_Effect_Left[2].SetActive(true);
        tntBomb_Effect_Center[2].SetActive(true);
        tntBomb_Effect_Right[2].SetActive(true);
        yield return new WaitForSeconds(bombSpeed);

        tntBomb[0].SetActive(false);
        tntBomb[1].SetActive(false);
        tntBomb[2].SetActive(false);

        tntBomb_Effect_Left[0].SetActive(false);
        tntBomb_Effect_Left[1].SetActive(false);
        tntBomb_Effect_Left[2].SetActive(false);
        tntBomb_Effect_Center[0].SetActive(false);
        tntBomb_Effect_Center[1].SetActive(false);
        tntBomb_Effect_Center[2].SetActive(false);
        tntBomb_Effect_Right[0].SetActive(false);
        tntBomb_Effect_Right[1].SetActive(false);
        tntBomb_Effect_Right[2].SetActive(false);

        isBomb = false;
    }
}
