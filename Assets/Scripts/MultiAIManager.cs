/*
 * Holds the flags and helpers for a match against a simulated opponent, through a singleton that
 * is created on first use. While isMultiAIStart is set, the room, send and receive handlers in
 * NetworkManager return early, so the match runs without network traffic. AIBossShot simulates one
 * shot by the AI player on the boss. Now and then it also takes HP from the first rival and passes
 * both results to the in-game controller.
 */
using UnityEngine;

public class MultiAIManager : MonoBehaviour
{
    private static MultiAIManager _instance;

    public bool isMultiAIStart = false;

    public bool isAiShotShort = false;
    public float aiBossShotTime = 0f;

    public int multiAIWaitingTime = 30;

    private string[] aiPlayerNames = {
        "Sophia", "Aiden", "Emma", "Aiden",
        "Olivia", "Liam", "Ava", "Lucas",
        "Mia", "Noah", "Zoe", "Mason",
        "Lily", "Ethan", "Emily", "Caden",
        "Chloe", "Caden", "Logan", "Avery",
        "Jack", "Layla", "Luke", "Harper",
        "James", "Ella", "Jayce", "Amelia",
        "Caleb", "Riley", "Aria", "Carter",
        "Hailey", "Ryan", "Hannah", "Oliver",
        "Evelyn", "Daniel", "Adalyn", "Henry",
        "Ellie", "Owen", "Nora", "Dylan",
        "Grace", "Isaac", "Anna", "Wyatt",
        "Sarah", "Andrew", "Leah", "Josha",
        "Kylie", "Eli", "Mila", "Claire",
        "David", "Samuel", "Evan", "Gavin"
    };

    private string[] aiPlayerCountryCodes = { "UN", "US" };

    public static MultiAIManager Instance
    {
        get
        {
            // An existing component in the scene is used first. A new GameObject is created only
            // when none exists, and only that created one is marked DontDestroyOnLoad so it
            // survives scene loads.
            if (null == _instance)
            {
                //  씬에 존재하는 MultiAIManager 들을 찾아서 변환합니다.
                _instance = FindObjectOfType<MultiAIManager>();

                if (_instance)
                    return _instance;

                //  인스턴스가 필요한 경우에 자동적으로 동적 할당합니다.
                var manager = new GameObject("MultiAIManager");
                _instance = manager.AddComponent(typeof(MultiAIManager)) as MultiAIManager;
                DontDestroyOnLoad(manager);
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        isMultiAIStart = false;
        isAiShotShort = false;
        aiBossShotTime = 0f;
    }

    /// <summary>
    /// Does the same resets as Initialize. Unity also calls a method named Reset in the editor when
    /// the component is added or reset.
    /// </summary>
    public void Reset()
    {
        isMultiAIStart = false;
        isAiShotShort = false;
        aiBossShotTime = 0f;
    }

    public string GetAIPlaterName()
    {
        // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
        // Length-1.
        return aiPlayerNames[Random.Range(0, aiPlayerNames.Length)];
    }

    public string GetAIPlaterCountryCode()
    {
        return aiPlayerCountryCodes[Random.Range(0, aiPlayerCountryCodes.Length)];
    }

    public Texture2D GetAIPlaterIcon()
    {
        Texture2D defaultAvatar = Common.ResourceLoad("Graphics/Texture/man_icon_red", FileType.prefab) as Texture2D;
        // Picks one of icon_0 to icon_9, because Random.Range(0, 10) never returns 10.
        defaultAvatar = Common.ResourceLoad("Graphics/Texture/GooglePlayerIcon/icon_" + Random.Range(0, 10), FileType.prefab) as Texture2D;
        return defaultAvatar;
    }

    public void AIBossShot()
    {
        int finalDamage = 0;
        bool customCritical = false;

        // Random.Range(0, 11) yields 0 to 10. Ten rolls in 11 use the AR damage range as a normal
        // hit, and only a 0 uses the SR range flagged as critical. The upper damage values are
        // exclusive.
        if (Random.Range(0, 11) > 0)
        {
            finalDamage = Random.Range(GameDataBase.GetInstance().multi_AI_ARMinDamage, GameDataBase.GetInstance().multi_AI_ARMaxDamage);
            customCritical = false;
        }
        else
        {
            finalDamage = Random.Range(GameDataBase.GetInstance().multi_AI_SRMinDamage, GameDataBase.GetInstance().multi_AI_SRMaxDamage);
            customCritical = true;
        }

        // The HP passed on is the boss container's current hp minus the damage, e.g. 500 - 37 =
        // 463. BossShoot receives it together with the damage and the critical flag.
        int currentZombieHP = (int)Common.InGameController.stageController.bossZombieContainer.hp - finalDamage;
        Common.InGameController.stageController.BossShoot(true, finalDamage, currentZombieHP, false, customCritical);

        // 유저도 감염
        if (Random.Range(0, 31) == 0)
        {
            // Ai boss에게 감염
            int infectionHP = Random.Range(1, 11);
            // On a 1 in 31 roll, the first rival loses 1 to 10 HP. Reaching 0 or below sets
            // end-game slot 1 in NetworkManager. The top view is then updated with the rival's
            // display name, the loss and the new HP, so rivalPlayer[0] must be set.
            UserInfo userInfo = Common.rivalUserInfo[0];
            userInfo.currentHP = userInfo.currentHP - infectionHP;
            if (Common.rivalUserInfo[0].currentHP <= 0)
            {
                NetworkManager.Instance.isPlayerEndGame[1] = true;
            }
            Common.InGameController.multiTopViewContainer.UpdatePlayerHP(NetworkManager.Instance.rivalPlayer[0].DisplayName, infectionHP, Common.rivalUserInfo[0].currentHP);
        }
    }

}
