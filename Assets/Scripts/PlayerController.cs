using UnityEngine;

/// <summary>
/// The player at the barricade: HP from the profile, lowered by the zombies that reach it.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public Camera playerCamera;
    public UILabel hpLabel;
    public float currentHp;

    void Start()
    {
        currentHp = Common.mainUserInfo.currentHP;
        hpLabel.text = ((int)currentHp).ToString();
    }

    public void UpdatePlayerHp(float addHp, ZombieType zombieType)
    {
        currentHp = Mathf.Max(0f, currentHp + addHp);
        hpLabel.text = ((int)currentHp).ToString();
        if (addHp < 0)
            Common.mainUserInfo.achievementFirstDamage = true;
        // Endless waves never run out, so the run ends when the HP does.
        if (currentHp <= 0 && GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti)
        {
            Common.InGameController.GameOver();
            Common.InGameController.stageController.DestroyBarricade();
        }

        if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
        {
            Common.InGameController.multiTopViewContainer.UpdatePlayerHP(NetworkManager.Instance.myPlayer.DisplayName, (int)-addHp, (int)currentHp);
            Packet_PlayerHit packet = new Packet_PlayerHit();
            packet.header = PacketHeader.PlayerHit.ToString();
            packet.displayPlayerId = NetworkManager.Instance.myPlayer.DisplayName;
            packet.damege = (int)-addHp;
            packet.playerHP = (int)currentHp;
            NetworkManager.Instance.SendPacket<Packet_PlayerHit>(packet);
        }
    }
}
