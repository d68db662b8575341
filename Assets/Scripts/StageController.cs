/*
 * Runs a stage's zombie waves. Init loads the counts and spawn delays from StageData, or from the
 * first row of the infinite or multi wave table. In Multi mode it also spawns the boss, and it
 * spawns a tutorial zombie when the tutorial applies. GameStart sets isStart, and from then on
 * FixedUpdate spawns walkers after random delays, fires survivor shots and cycles the boss
 * defence. CreateWalker picks a group and a path, reuses an inactive matching zombie or
 * instantiates a prefab, and in infinite and multi modes reloads the next wave row when the count
 * runs out. ZombieDie and CheckLiveZombie count deaths and trigger clear or game over, and the
 * Destroy methods zero the counters and remove zombies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageController : MonoBehaviour
{
    public StageData stageData;

    // Walkers --
    public GameObject walkers;
    /// <summary>
    /// Every regular zombie spawned by CreateWalker. It is scanned for inactive entries to reuse,
    /// and survivor shots pick random entries from it. The boss and the tutorial zombie are never
    /// added.
    /// </summary>
    public List<ZombieMoveController> zombieContainers = new List<ZombieMoveController>();
    /// <summary>
    /// Path list, indexed by the first element of a pathPerDatase pair.
    /// </summary>
    public PathManager[] zombieMovePath;
    public PathManager bossZombieMovePath;
    public int zombieCreateCount; // zobmie Count Max
    public float zombieCreateDelayTime_Min; // zombie Delay Min
    public float zombieCreateDelayTime_Max; // zombie Delay Max

    /// <summary>
    /// Replaced by the spawned boss in Multi mode. FixedUpdate reads its isDie only in Multi mode,
    /// and BossShoot and BossDefense act on it.
    /// </summary>
    public ZombieMoveController bossZombieContainer = new ZombieMoveController();

    /// <summary>
    /// One weight per entry of zombieMovePath, compared in CreateWalker against a roll from 1 to
    /// 99.
    /// </summary>
    public List<int> zombieMovePathPer = new List<int>();
    public float zombieScale = 1.2f;
    private int speedZombieProbability;
    private int fatZombieProbability;
    private int test1ZombieProbability;
    private int test2ZombieProbability;
    private int test3ZombieProbability;
    /// <summary>
    /// Pairs of {path index, weight}, built in Awake and sorted by ascending weight.
    /// </summary>
    private List<int[]> pathPerDatase = new List<int[]>();

    public bool isStart;
    /// <summary>
    /// zombieTime counts seconds since the last spawn. zombieCreatedTime is the next randomly drawn
    /// delay; while it is zero the next FixedUpdate spawns at once.
    /// </summary>
    private float zombieTime;
    private float zombieCreatedTime;

    /// <summary>
    /// Zombies of the current wave not yet dead. It is set to the wave count, lowered by ZombieDie
    /// and raised by one for the tutorial zombie.
    /// </summary>
    private int currentLiveZombie;

    /// <summary>
    /// Time accumulated toward the next short- and long-range survivor shot attempt. Each resets to
    /// zero when its GameManager threshold is passed.
    /// </summary>
    private float survivorsShotTimeShort;
    private float survivorsShotTimeLong;
    public float tntWarringDistance = 400f;

    /// <summary>
    /// Guard flags that are set and cleared within a single shot call.
    /// </summary>
    private bool isSurvivorsShotShort;
    private bool isSurvivorsShotLong;

    /// <summary>
    /// Candidate groups for the current wave, tested in order by CreateWalker.
    /// </summary>
    private List<ZombieGroupData> zombieGroupDatas;

    // Infiniti
    private int infinitiModeWaveIndex;
    // Multi
    private int multiModeWaveIndex;
    public bool isMultiEndGame;

    // Multiplay boss 방어 준비 변수들.
    private bool isBossDefenceReady;
    /// <summary>
    /// Both flags false means counting toward the defence start. Ready means the ready animation is
    /// running and no timer counts. Idle means counting the defence idle time.
    /// </summary>
    private bool isBossDefenceIdle;
    private float bossDefenseCurrentTime;

    // TNT Effect
    public TntBombController tntBombController;

    //Barricade --
    public GameObject barricade;

    // 맵 기믹 / 아이템 / 이벤트 컨트롤러.
    public MapGimmickController[] mapGimmickController;

    // Tutorial --
    public bool isTutorial;
    /// <summary>
    /// Local position under walkers. Init assigns the same value again before placing the tutorial
    /// zombie.
    /// </summary>
    public Vector3 tutorialZombiePosition = new Vector3(0.5f, 42.4f, -205f);

    /// <summary>
    /// Sort comparison by weight only. List.Sort is unstable, so paths with equal weights may end
    /// up in any order.
    /// </summary>
    private int Compare(int[] a, int[] b)
    {
        return a[1].CompareTo(b[1]);
    }

    /// <summary>
    /// Builds the sorted path table once, before any Init. Example: weights {50, 30, 20} give pairs
    /// {0,50},{1,30},{2,20}, which sort to {2,20},{1,30},{0,50}.
    /// </summary>
    private void Awake()
    {
        zombieContainers.Clear();

        for (int i = 0; i < zombieMovePathPer.Count; i++)
        {
            pathPerDatase.Add(new int[] { i, zombieMovePathPer[i] });
        }

        pathPerDatase.Sort(Compare);
    }

    /// <summary>
    /// Must run before GameStart. The tutorial applies only on stage index 0 in normal mode while
    /// the user has not cleared the stage tutorial.
    /// </summary>
    public void Init(StageData stageData)
    {
        this.stageData = stageData;

        if (Common.mainUserInfo.isClearStageTuto == false && stageData.index == 0 && GameManager.Instance.gamePlayMode == GamePlayMode.None)
        {
            isTutorial = true;
        }
        else
        {
            isTutorial = false;
        }

        infinitiModeWaveIndex = 0;
        multiModeWaveIndex = 0;
        // Zeroes the counters, clears isStart and removes leftover zombies, so the values set
        // below start from a clean state.
        DestroyBarricade();
        zombieGroupDatas = new List<ZombieGroupData>();
        isStart = false;
        isMultiEndGame = false;

        if (GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti)
        {
            infinitiModeWaveIndex = 0;

            // Wave 0 of the table is read, so the table needs at least one row.
            InfinitiGameData temp_infinitiGameData = GameDataBase.GetInstance().infinitiGameDatase[infinitiModeWaveIndex];
            zombieGroupDatas = GameDataBase.GetInstance().GetZombieGroupDatas(temp_infinitiGameData.zombieGroupIndex);
            currentLiveZombie = temp_infinitiGameData.zombieCount;
            this.zombieCreateCount = temp_infinitiGameData.zombieCount;
            this.zombieCreateDelayTime_Min = temp_infinitiGameData.zombieCreateDelayTimeMin;
            this.zombieCreateDelayTime_Max = temp_infinitiGameData.zombieCreateDelayTimeMax;
        }
        else if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
        {
            multiModeWaveIndex = 0;

            MultiGameData temp_multiGameData = GameDataBase.GetInstance().multiGameDatase[multiModeWaveIndex];
            zombieGroupDatas = GameDataBase.GetInstance().GetZombieGroupDatas(temp_multiGameData.zombieGroupIndex);
            currentLiveZombie = temp_multiGameData.zombieCount;
            this.zombieCreateCount = temp_multiGameData.zombieCount;
            this.zombieCreateDelayTime_Min = temp_multiGameData.zombieCreateDelayTimeMin;
            this.zombieCreateDelayTime_Max = temp_multiGameData.zombieCreateDelayTimeMax;
        }
        else
        {
            zombieGroupDatas = GameDataBase.GetInstance().GetZombieGroupDatas(stageData.zombieGroupIndex);
            this.currentLiveZombie = stageData.zombieCount;
            this.zombieCreateCount = stageData.zombieCount;
            this.zombieCreateDelayTime_Min = stageData.zombieCreateDelayTimeMin;
            this.zombieCreateDelayTime_Max = stageData.zombieCreateDelayTimeMax;
        }

        this.survivorsShotTimeShort = 0;
        this.survivorsShotTimeLong = 0;

        isSurvivorsShotShort = false;
        isSurvivorsShotLong = false;

        if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
        {
            // The boss is parented to walkers and follows bossZombieMovePath. It is not added to
            // zombieContainers; its index is only the list's current count.
            GameObject go = Instantiate(Common.ResourceLoad("Prefabs/Zombie/Zombie_Boss", FileType.prefab, true), Vector3.zero, Quaternion.identity, walkers.transform) as GameObject;

            go.GetComponent<ZombieMoveController>().pathContainer = bossZombieMovePath;
            go.transform.localPosition = Vector3.zero;

            // Speed fallback: the prefab's forceSpeed if positive, otherwise its speed if
            // positive, otherwise 1.5.
            if (go.GetComponent<ZombieMoveController>().forceSpeed <= 0f && go.GetComponent<ZombieMoveController>().speed > 0f)
            {
                go.GetComponent<ZombieMoveController>().forceSpeed = go.GetComponent<ZombieMoveController>().speed;
            }
            else if (go.GetComponent<ZombieMoveController>().forceSpeed <= 0f && go.GetComponent<ZombieMoveController>().speed <= 0f)
            {
                go.GetComponent<ZombieMoveController>().forceSpeed = 1.5f;
            }

            // The boss starts at full health taken from multiBossHP.
            go.GetComponent<ZombieMoveController>().defaultHp = GameDataBase.GetInstance().multiBossHP;
            go.GetComponent<ZombieMoveController>().hp = GameDataBase.GetInstance().multiBossHP;

            go.GetComponent<ZombieMoveController>().index = zombieContainers.Count;
            go.GetComponent<ZombieMoveController>().zombieType = ZombieType.Zombie_Boss;

            go.GetComponent<ZombieMoveController>().dieSoundName = "std_zombie_die_boss";

            go.GetComponent<ZombieMoveController>().OnStart();

            go.GetComponent<ZombieMoveController>().StartMove();

            bossZombieContainer = go.GetComponent<ZombieMoveController>();
        }

        // Resets every gimmick before the tutorial check below may hide them.
        for (int i = 0; i < mapGimmickController.Length; i++)
        {
            mapGimmickController[i].GimmickReset();
        }

        if (isTutorial && stageData.index == 0 && GameManager.Instance.gamePlayMode == GamePlayMode.None)
        {
            // Adds one so the tutorial zombie must also die before the live count can reach zero.
            // The zombie is not tracked in zombieContainers and StartMove is not called on it.
            currentLiveZombie = currentLiveZombie + 1;

            GameObject go = Instantiate(Common.ResourceLoad("Prefabs/Zombie/Zombie_Tutorial", FileType.prefab, true), Vector3.zero, Quaternion.identity, walkers.transform) as GameObject;

            tutorialZombiePosition = new Vector3(0.5f, 42.4f, -205f);
            go.transform.localScale = new Vector3(zombieScale, zombieScale, zombieScale);
            go.transform.localPosition = tutorialZombiePosition;
            go.transform.localRotation = new Quaternion(0f, -140f, 0f, 50f);
            go.GetComponent<ZombieMoveController>().isRevival = false;
            go.GetComponent<ZombieMoveController>().isRevivalAnimPlaing = false;
            go.GetComponent<ZombieMoveController>().index = 0;
            go.GetComponent<ZombieMoveController>().zombieType = ZombieType.Zombie_Tutorial;

            go.GetComponent<ZombieMoveController>().dieSoundName = "std_zombie_die";

            go.GetComponent<ZombieMoveController>().OnStart();

            // Active gimmicks are hidden for the tutorial and shown again by isStageTutorialClear.
            for (int i = 0; i < mapGimmickController.Length; i++)
            {
                if (mapGimmickController[i].gameObject.activeInHierarchy)
                {
                    mapGimmickController[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Lets FixedUpdate begin spawning and timing. Init clears the flag, so call this after Init.
    /// </summary>
    public void GameStart()
    {
        isStart = true;
    }

    /// <summary>
    /// Runs three independent timers per physics step: walker spawning, survivor shots and the boss
    /// defence cycle. Time.deltaTime here returns the fixed step.
    /// </summary>
    private void FixedUpdate()
    {
        // Spawning stops once zombieCreateCount reaches zero, and pauses during the tutorial.
        if (isStart && zombieCreateCount > 0 && !isTutorial)
        {
            zombieTime += Time.deltaTime;

            // Example: with a min of 1 and a max of 3, a drawn delay of 2.4 means the next walker
            // appears once more than 2.4 s have accumulated.
            if (zombieTime > zombieCreatedTime || zombieCreatedTime == 0)
            {
                zombieTime = 0;
                zombieCreatedTime = Random.Range(zombieCreateDelayTime_Min, zombieCreateDelayTime_Max);
                CreateWalker();
            }
        }

        // Survivor shots run only outside Multi mode and only while live zombies remain. The
        // thresholds come from GameManager.
        if (isStart && currentLiveZombie > 0 && GameManager.Instance.gamePlayMode != GamePlayMode.Multi && !isTutorial)
        {
            survivorsShotTimeShort += Time.deltaTime;
            survivorsShotTimeLong += Time.deltaTime;

            if (survivorsShotTimeShort > GameManager.Instance.totalSurvivorsMinusTimeShort)
            {
                survivorsShotTimeShort = 0;
                SurvivorsShotShort();
            }

            if (survivorsShotTimeLong > GameManager.Instance.totalSurvivorsMinusTimeLong)
            {
                survivorsShotTimeLong = 0;
                SurvivorsShotLong();
            }
        }

        // Defence cycle: after multiBossDefenseDelayTime, BossDefense(true) sets Ready, and the
        // coroutine switches to Idle 1.5 s later. After multiBossDefenseIdleTime,
        // BossDefense(false) is called, and the coroutine clears both flags 0.4 s later so the
        // cycle repeats. The cycle stops once isMultiEndGame is set or the boss dies.
        if (!isMultiEndGame && GameManager.Instance.gamePlayMode == GamePlayMode.Multi && !bossZombieContainer.isDie)
        {
            if (isBossDefenceReady == false && isBossDefenceIdle == false)
            {
                bossDefenseCurrentTime += Time.deltaTime;
                if (bossDefenseCurrentTime > GameDataBase.GetInstance().multiBossDefenseDelayTime)
                {
                    isBossDefenceReady = true;

                    bossDefenseCurrentTime = 0f;

                    BossDefense(true);
                }
            }
            else if (isBossDefenceReady == false && isBossDefenceIdle == true)
            {
                bossDefenseCurrentTime += Time.deltaTime;
                if (bossDefenseCurrentTime > GameDataBase.GetInstance().multiBossDefenseIdleTime)
                {
                    bossDefenseCurrentTime = 0f;

                    BossDefense(false);
                }
            }
        }
    }

    /// <summary>
    /// Spawns one walker: choose a group, choose a path, reuse a matching inactive zombie or
    /// instantiate one, lower zombieCreateCount, and in infinite or multi modes load the next wave
    /// row once the count is used up.
    /// </summary>
    private void CreateWalker()
    {
        bool isObjectPooling = false;

        // zombie 최대 생성수는 24정도가 적정선.
        if (zombieContainers.Count >= 24 && GameManager.Instance.gamePlayMode != GamePlayMode.Infiniti && GameManager.Instance.gamePlayMode != GamePlayMode.Multi)
        {
            // In normal mode with 24 or more tracked zombies, this flag blocks instantiation, so
            // only reuse can spawn a walker.
            isObjectPooling = true;
        }

        ZombieGroupData zombieGroupData = null;

        // Each group in order gets its own roll from 1 to 99 against its probability, and the
        // first pass wins. Example: with probabilities 30 and 100, the first group wins on rolls 1
        // to 30; otherwise the second always passes.
        for (int i = 0; i < zombieGroupDatas.Count; i++)
        {
            if (Random.Range(1, 100) <= zombieGroupDatas[i].probability)
            {
                zombieGroupData = zombieGroupDatas[i];
                break;
            }
        }

        if (zombieGroupData == null)
        {
            // If no roll passes, the last group of type Zombie_0 is used, because the loop does
            // not break. Failing that the first group is used, so the list needs at least one
            // entry.
            for (int i = 0; i < zombieGroupDatas.Count; i++)
            {
                if (zombieGroupDatas[i].zombieType == ZombieType.Zombie_0)
                {
                    zombieGroupData = zombieGroupDatas[i];
                }
            }
        }

        if (zombieGroupData == null)
        {
            zombieGroupData = zombieGroupDatas[0];
        }

        // Picks the first sorted entry whose weight is at least the roll, falling back to entry 0.
        // Example: sorted weights 20, 30, 50 with a roll of 25 choose entry 1.
        int random = Random.Range(1, 100);
        List<int> getThreewayZombieIndexList = new List<int>();

        for (int i = 0; i < pathPerDatase.Count; i++)
        {
            if (pathPerDatase[i][1] >= random)
            {
                getThreewayZombieIndexList.Add(i);
                break;
            }
        }

        if (getThreewayZombieIndexList.Count <= 0)
        {
            getThreewayZombieIndexList.Add(0);
        }

        // Adds every entry with the chosen weight, including the chosen one again. Example:
        // weights 20, 30, 30 with a roll of 25 give {1, 1, 2}, so entry 1 is drawn with 2 in 3
        // odds. ranPath indexes pathPerDatase, not zombieMovePath.
        for (int i = 0; i < pathPerDatase.Count; i++)
        {
            if (pathPerDatase[i][1] == pathPerDatase[getThreewayZombieIndexList[0]][1])
            {
                getThreewayZombieIndexList.Add(i);
            }
        }

        int ranPath = 0;

        if (getThreewayZombieIndexList.Count > 1)
        {
            ranPath = getThreewayZombieIndexList[Random.Range(0, getThreewayZombieIndexList.Count)];
        }
        else
        {
            ranPath = getThreewayZombieIndexList[0];
        }

        bool isZombieCreated = false;

        string zombieName = string.Empty;

        // Reuse needs an inactive zombie of the group's type. In infinite and multi modes its
        // clone name without "(Clone)" must also equal the group's prefab name. The flag is
        // recomputed for each entry, and the first match is used.
        foreach (ZombieMoveController current in zombieContainers)
        {
            if (GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti || GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
            {
                zombieName = current.gameObject.name.Replace("(Clone)", string.Empty);

                if (current != null && zombieGroupData != null && current.zombieType == zombieGroupData.zombieType && zombieName == zombieGroupData.prefName && !current.gameObject.activeInHierarchy)
                {
                    isZombieCreated = true;
                }
                else
                {
                    isZombieCreated = false;
                }
            }
            else
            {
                if (current != null && zombieGroupData != null && current.zombieType == zombieGroupData.zombieType && !current.gameObject.activeInHierarchy)
                {
                    isZombieCreated = true;
                }
                else
                {
                    isZombieCreated = false;
                }
            }

            if (isZombieCreated)
            {
                // Marking pooling here skips instantiation below. The reused zombie is reactivated
                // at the local origin on the chosen path, with its first material tint reset to
                // white.
                isObjectPooling = true;

                current.pathContainer = zombieMovePath[pathPerDatase[ranPath][0]];
                current.gameObject.transform.localScale = new Vector3(zombieScale, zombieScale, zombieScale);
                current.gameObject.transform.localPosition = Vector3.zero;
                current.gameObject.SetActive(true);

                (current.zombieObject.GetComponent<SkinnedMeshRenderer>()).materials[0].color = Color.white;

                current.gameObject.GetComponent<ZombieMoveController>().onStart = true;
                current.gameObject.GetComponent<ZombieMoveController>().isRevival = false;
                current.gameObject.GetComponent<ZombieMoveController>().isRevivalAnimPlaing = false;
                current.gameObject.GetComponent<ZombieMoveController>().dieSoundName = zombieGroupData.dieSoundName;
                current.gameObject.GetComponent<ZombieMoveController>().Reset();
                current.gameObject.GetComponent<ZombieMoveController>().OnStart();

                // Each spawn, reused or new, lowers the remaining wave count by one.
                zombieCreateCount = zombieCreateCount - 1;
                break;
            }
        }

        // Instantiation uses the group's prefab name under Prefabs/Zombie. It applies the same
        // speed fallback as the boss.
        if (!isObjectPooling)
        {
            GameObject go = Instantiate(Common.ResourceLoad("Prefabs/Zombie/" + zombieGroupData.prefName, FileType.prefab, true), Vector3.zero, Quaternion.identity, walkers.transform) as GameObject;

            go.GetComponent<ZombieMoveController>().pathContainer = zombieMovePath[pathPerDatase[ranPath][0]];
            go.transform.localScale = new Vector3(zombieScale, zombieScale, zombieScale);
            go.transform.localPosition = Vector3.zero;

            if (go.GetComponent<ZombieMoveController>().forceSpeed <= 0f && go.GetComponent<ZombieMoveController>().speed > 0f)
            {
                go.GetComponent<ZombieMoveController>().forceSpeed = go.GetComponent<ZombieMoveController>().speed;
            }
            else if (go.GetComponent<ZombieMoveController>().forceSpeed <= 0f && go.GetComponent<ZombieMoveController>().speed <= 0f)
            {
                go.GetComponent<ZombieMoveController>().forceSpeed = 1.5f;
            }

            go.GetComponent<ZombieMoveController>().isRevival = false;
            go.GetComponent<ZombieMoveController>().isRevivalAnimPlaing = false;
            // The index equals the zombie's position in zombieContainers, since it is assigned
            // just before Add.
            go.GetComponent<ZombieMoveController>().index = zombieContainers.Count;
            go.GetComponent<ZombieMoveController>().zombieType = zombieGroupData.zombieType;
            go.GetComponent<ZombieMoveController>().dieSoundName = zombieGroupData.dieSoundName;
            go.GetComponent<ZombieMoveController>().OnStart();
            go.GetComponent<ZombieMoveController>().StartMove();
            zombieContainers.Add(go.GetComponent<ZombieMoveController>());

            zombieCreateCount = zombieCreateCount - 1;
        }

        // When the wave's spawn count is used up, the index advances unless it is already on the
        // last row, which then repeats. Example: with 3 rows, waves run 0, 1, 2, 2, 2 and so on.
        // currentLiveZombie is reset to the new wave's count.
        if (GameManager.Instance.gamePlayMode == GamePlayMode.Infiniti && zombieCreateCount <= 0)
        {
            if (GameDataBase.GetInstance().infinitiGameDatase.Count - 1 > infinitiModeWaveIndex)
            {
                infinitiModeWaveIndex = infinitiModeWaveIndex + 1;
            }

            InfinitiGameData temp_infinitiGameData = GameDataBase.GetInstance().infinitiGameDatase[infinitiModeWaveIndex];
            zombieGroupDatas = GameDataBase.GetInstance().GetZombieGroupDatas(temp_infinitiGameData.zombieGroupIndex);
            currentLiveZombie = temp_infinitiGameData.zombieCount;
            this.zombieCreateCount = temp_infinitiGameData.zombieCount;
            this.zombieCreateDelayTime_Min = temp_infinitiGameData.zombieCreateDelayTimeMin;
            this.zombieCreateDelayTime_Max = temp_infinitiGameData.zombieCreateDelayTimeMax;
        }
        else if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi && zombieCreateCount <= 0)
        {
            if (GameDataBase.GetInstance().multiGameDatase.Count - 1 > multiModeWaveIndex)
            {
                multiModeWaveIndex = multiModeWaveIndex + 1;
            }

            MultiGameData temp_multiGameData = GameDataBase.GetInstance().multiGameDatase[multiModeWaveIndex];
            zombieGroupDatas = GameDataBase.GetInstance().GetZombieGroupDatas(temp_multiGameData.zombieGroupIndex);
            currentLiveZombie = temp_multiGameData.zombieCount;
            this.zombieCreateCount = temp_multiGameData.zombieCount;
            this.zombieCreateDelayTime_Min = temp_multiGameData.zombieCreateDelayTimeMin;
            this.zombieCreateDelayTime_Max = temp_multiGameData.zombieCreateDelayTimeMax;
        }
    }

    /// <summary>
    /// Stops spawning, zeroes both counters and destroys each tracked zombie. In Multi mode
    /// Zombie_Boss entries are not destroyed, though the list is still emptied.
    /// </summary>
    public void DestroyBarricade()
    {
        zombieCreateCount = 0;
        currentLiveZombie = 0;
        isStart = false;

        for (int i = 0; i < zombieContainers.Count; i++)
        {
            if (GameManager.Instance.gamePlayMode != GamePlayMode.Multi)
            {
                Destroy(zombieContainers[i].gameObject);
            }
            else if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi && zombieContainers[i].zombieType != ZombieType.Zombie_Boss)
            {
                Destroy(zombieContainers[i].gameObject);
            }
        }

        zombieContainers.Clear();
    }
    /// <summary>
    /// Ends a multi match: sets isMultiEndGame, which stops the boss defence cycle, and destroys
    /// every ZombieMoveController under walkers only when the mode is Multi.
    /// </summary>
    public void DestroyBoss()
    {
        isStart = false;
        isMultiEndGame = true;
        zombieCreateCount = 0;
        currentLiveZombie = 0;

        ZombieMoveController[] allZombieChild = walkers.GetComponentsInChildren<ZombieMoveController>();

        foreach (ZombieMoveController childZom in allZombieChild)
        {
            if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
            {
                Destroy(childZom.gameObject);
            }
        }

        zombieContainers.Clear();
    }

    /// <summary>
    /// Zeroes counters, destroys every zombie found under walkers and each tracked entry, then
    /// empties the list.
    /// </summary>
    public void DestroyMiniGame()
    {
        isStart = false;
        zombieCreateCount = 0;
        currentLiveZombie = 0;

        ZombieMoveController[] allZombieChild = walkers.GetComponentsInChildren<ZombieMoveController>();

        foreach (ZombieMoveController childZom in allZombieChild)
        {
            Destroy(childZom.gameObject);
        }

        for (int i = 0; i < zombieContainers.Count; i++)
        {
            Destroy(zombieContainers[i].gameObject);
        }

        zombieContainers.Clear();
    }

    /// <summary>
    /// Called once per zombie death. Outside Multi and Mini mode the enemy display shows the live
    /// count against the stage's zombieCount.
    /// </summary>
    public void ZombieDie(ZombieType zombieType)
    {
        currentLiveZombie--;

        if (GameManager.Instance.gamePlayMode != GamePlayMode.Multi && GameManager.Instance.gamePlayMode != GamePlayMode.Mini)
        {
            Common.InGameController.UpdateEnemyCount(currentLiveZombie, stageData.zombieCount);
        }

        CheckLiveZombie();

        if (GameManager.Instance.gamePlayMode == GamePlayMode.Multi)
        {
            // The boss dying while the match timer runs ends the match. The timer is paused, both
            // players are marked finished in an AI match, and the remaining walkers are removed.
            if (zombieType == ZombieType.Zombie_Boss && Common.InGameController.multiTopViewContainer.isStartTimmer)
            {
                zombieCreateCount = 0;
                currentLiveZombie = 0;

                Common.InGameController.multiTopViewContainer.PauseTimmer();

                if (MultiAIManager.Instance.isMultiAIStart)
                {
                    NetworkManager.Instance.isPlayerEndGame[0] = true;
                    NetworkManager.Instance.isPlayerEndGame[1] = true;
                    Common.InGameController.EndMulti(true);
                }

                DestroyBarricade();
            }
        }
    }

    /// <summary>
    /// Does nothing while spawns remain. Once none remain and no zombies are alive, the stage
    /// clears if the player still has health (except in Infiniti and Multi), and is lost otherwise
    /// in any mode.
    /// </summary>
    public void CheckLiveZombie()
    {
        if (zombieCreateCount > 0)
        {
            return;
        }
        else
        {
            if (currentLiveZombie <= 0 && Common.InGameController.playerController.currentHp > 0)
            {
                // Clear
                if (GameManager.Instance.gamePlayMode != GamePlayMode.Infiniti && GameManager.Instance.gamePlayMode != GamePlayMode.Multi)
                {
                    Common.InGameController.GameClear();
                    DestroyBarricade();
                }
            }
            else if (currentLiveZombie <= 0 && Common.InGameController.playerController.currentHp <= 0)
            {
                // Game over
                Common.InGameController.GameOver();
                DestroyBarricade();
            }
        }
    }

    /// <summary>
    /// The attempt fires only when a roll from 1 to 99 is at most totalSurvivorsShortPer. Example:
    /// a value of 30 passes on 30 of the 99 possible rolls.
    /// </summary>
    private void SurvivorsShotShort()
    {
        if (isSurvivorsShotShort)
        {
            return;
        }

        int num = Random.Range(1, 100);
        if (num > GameManager.Instance.totalSurvivorsShortPer)
        {
            return;
        }

        isSurvivorsShotShort = true;

        ZombieMoveController currentZombie = null;

        bool isFindZombie = true;

        // Random draws with replacement, capped at twice the list size. Example: 10 zombies allow
        // at most 20 draws, so an eligible zombie can still be missed.
        int cancelSearch = zombieContainers.Count * 2;
        while (isFindZombie)
        {
            cancelSearch--;

            int ranIndex = Random.Range(0, zombieContainers.Count);

            // An eligible target is active, not dead, inside the short zone and not playing its
            // revival animation.
            if (zombieContainers[ranIndex].gameObject.activeInHierarchy && !zombieContainers[ranIndex].isDie && zombieContainers[ranIndex].isInShortZone && !zombieContainers[ranIndex].isRevivalAnimPlaing)
            {
                currentZombie = zombieContainers[ranIndex];
                isFindZombie = false;
            }

            if (cancelSearch <= 0)
            {
                isFindZombie = false;
            }
        }

        // The hit plays the shot and hit sounds, spawns a body-hit effect that is destroyed after
        // 1.8 s, deals survivorCardDamageShort and awards the zombie's bodyShotScore.
        if (currentZombie != null)
        {
            SoundManager.Instance.PlaySFX("gun_mosinnagant_shoot");

            int score = 0;

            SoundManager.Instance.PlaySFX("std_zombie_hit");
            GameObject effect = Instantiate(Common.ResourceLoad("Prefabs/Effect/BodyHitEffect", FileType.prefab, true)) as GameObject;
            score = currentZombie.bodyShotScore;
            effect.transform.position = currentZombie.gameObject.transform.position;
            Destroy(effect, 1.8f);

            currentZombie.HitBullet(GameDataBase.GetInstance().survivorCardDamageShort);
            currentZombie.OnHitScore(score, false, true);
        }

        isSurvivorsShotShort = false;
    }

    /// <summary>
    /// Same procedure as SurvivorsShotShort, using totalSurvivorsLongPer, the long zone and
    /// survivorCardDamageLong.
    /// </summary>
    private void SurvivorsShotLong()
    {
        if (isSurvivorsShotLong)
        {
            return;
        }

        int num = Random.Range(1, 100);
        if (num > GameManager.Instance.totalSurvivorsLongPer)
        {
            return;
        }

        isSurvivorsShotLong = true;

        ZombieMoveController currentZombie = null;

        bool isFindZombie = true;

        int cancelSearch = zombieContainers.Count * 2;
        while (isFindZombie)
        {
            cancelSearch--;

            int ranIndex = Random.Range(0, zombieContainers.Count);

            if (zombieContainers[ranIndex].gameObject.activeInHierarchy && !zombieContainers[ranIndex].isDie && zombieContainers[ranIndex].isInLongZone && !zombieContainers[ranIndex].isRevivalAnimPlaing)
            {
                currentZombie = zombieContainers[ranIndex];
                isFindZombie = false;
            }

            if (cancelSearch <= 0)
            {
                isFindZombie = false;
            }
        }

        if (currentZombie != null)
        {
            SoundManager.Instance.PlaySFX("gun_mosinnagant_shoot");

            int score = 0;

            SoundManager.Instance.PlaySFX("std_zombie_hit");
            GameObject effect = Instantiate(Common.ResourceLoad("Prefabs/Effect/BodyHitEffect", FileType.prefab, true)) as GameObject;
            score = currentZombie.bodyShotScore;
            effect.transform.position = currentZombie.gameObject.transform.position;
            Destroy(effect, 1.8f);

            currentZombie.HitBullet(GameDataBase.GetInstance().survivorCardDamageLong);
            currentZombie.OnHitScore(score, false, true);
        }

        isSurvivorsShotLong = false;
    }

    /// <summary>
    /// Random.Range(0, 2) returns 0 or 1, so AI shots are dropped half the time. A kept AI shot
    /// credits rivalPlayer[0] with the boss's head or body score.
    /// </summary>
    public void BossShoot(bool isAIShoot, int damege, int bossHP, bool isMultiRecv, bool isHeadShot)
    {
        if (isAIShoot && Random.Range(0, 2) == 0)
        {
            return;
        }

        if (isAIShoot)
        {
            int bossScore = 0;

            if (isHeadShot)
            {
                bossScore = bossZombieContainer.headShotScore;
            }
            else
            {
                bossScore = bossZombieContainer.bodyShotScore;
            }

            Common.InGameController.multiTopViewContainer.UpdatePlayerScorePlus(NetworkManager.Instance.rivalPlayer[0].DisplayName, bossScore);
        }

        if (bossZombieContainer != null)
        {
            if (isHeadShot)
            {
                SoundManager.Instance.PlaySFX("std_headshot");
                Vector3 pos = bossZombieContainer.gameObject.transform.position;
                Vector3 effectPos = new Vector3(pos.x, bossZombieContainer.gameObject.transform.position.y + 12f, bossZombieContainer.gameObject.transform.position.z - 3f);
                BulletHitEffectController.Instance.OnHeadHitEffect(1.8f, effectPos); // 총알에 맞은 부위이팩트 플레이
            }
            else
            {
                SoundManager.Instance.PlaySFX("std_zombie_hit");
                // The integer overloads exclude the maximum, so the X offset is -2 to 1 and the Y
                // offset is 5 to 9.
                float randomX = Random.Range(-2, 2);
                float randomY = Random.Range(5, 10);
                Vector3 pos = bossZombieContainer.gameObject.transform.position;
                Vector3 effectPos = new Vector3(pos.x + randomX, bossZombieContainer.gameObject.transform.position.y + randomY, bossZombieContainer.gameObject.transform.position.z - 3f);
                BulletHitEffectController.Instance.OnBodyHitEffect(1.8f, effectPos); // 총알에 맞은 부위이팩트 플레이
            }

            // Hits received over the network use RecvHitBullet; local hits use HitBullet. The top
            // view then shows the boss's hp truncated to an integer.
            if (isMultiRecv)
            {
                bossZombieContainer.RecvHitBullet(damege);
            }
            else
            {
                bossZombieContainer.HitBullet(damege);
            }

            Common.InGameController.multiTopViewContainer.UpdateBossHP((int)bossZombieContainer.hp);
        }
    }

    /// <summary>
    /// Starting makes the boss immune and pauses it before the ready animation plays. Ending only
    /// starts the return coroutine, which lifts the immunity and resumes the boss.
    /// </summary>
    public void BossDefense(bool isStart)
    {
        if (isStart)
        {
            bossZombieContainer.isBossNoDamage = true;
            bossZombieContainer.Pause();

            StartCoroutine(PlayBossDefenseAnim(true));
        }
        else
        {
            StartCoroutine(PlayBossDefenseAnim(false));
        }
    }

    /// <summary>
    /// Start: play the ready animation, then after 1.5 s switch to idle and set Idle. End: blend
    /// toward the walk animation over 0.3 s, then after 0.4 s clear the flags, lift the immunity
    /// and resume. If the boss dies during a wait, its flags stay as they were.
    /// </summary>
    IEnumerator PlayBossDefenseAnim(bool isStart)
    {
        if (isStart)
        {
            SoundManager.Instance.PlaySFX("std_bossdefence");
            bossZombieContainer.anim.Play(bossZombieContainer.defenceReadyAnim.name);
            yield return new WaitForSeconds(1.5f);

            if (!bossZombieContainer.isDie)
            {
                bossZombieContainer.anim.Play(bossZombieContainer.defenceIdleAnim.name);

                isBossDefenceReady = false;
                isBossDefenceIdle = true;
            }
        }
        else
        {
            bossZombieContainer.anim.Blend(bossZombieContainer.walkAnim.name, 3, 0.3f);
            yield return new WaitForSeconds(0.4f);

            if (!bossZombieContainer.isDie)
            {
                isBossDefenceReady = false;
                isBossDefenceIdle = false;
                bossZombieContainer.isBossNoDamage = false;
                bossZombieContainer.Resume();
            }
        }
    }

    /// <summary>
    /// Ends the tutorial so FixedUpdate starts spawning and survivor shots (once isStart is set),
    /// and shows the gimmicks hidden in Init.
    /// </summary>
    public void isStageTutorialClear()
    {
        isTutorial = false;

        for (int i = 0; i < mapGimmickController.Length; i++)
        {
            if (!mapGimmickController[i].gameObject.activeInHierarchy)
            {
                mapGimmickController[i].gameObject.SetActive(true);
            }
        }
    }
}
