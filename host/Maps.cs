// Scene setup of the map scenes, where the stages are played, and of the prefabs they load. Three
// lanes run from the spawn points (z = 200) to the barricade and the player (z = 0); the survivors'
// long and short shot zones, the map gimmicks and the TNT lanes lie along them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The x positions of the three lanes; the paths, TNT triggers and shot zones below are all
        /// laid out from them.
        /// </summary>
        static readonly float[] lanes = { -20f, 0f, 20f };

        static void RegisterMaps()
        {
            foreach (string map in new[] { "Map_1", "Map_2", "Map_Mini", "Map_Multi" })
            {
                // Each scene builder builds the map it was registered under, since it captures its
                // own name.
                string name = map;
                SceneManager.scenes[name] = () => Map(name);
            }
            // Arguments are speed, hp and damage: the tutorial zombie has speed 0, and the boss is
            // slower, has 3000 hp and deals no damage.
            Zombie("Zombie_0", 10f, 100f, 10f);
            Zombie("Zombie_Revival", 10f, 100f, 10f);
            Zombie("Zombie_Bomb", 10f, 100f, 10f);
            Zombie("Zombie_Tutorial", 0f, 100f, 10f);
            Zombie("Zombie_Boss", 4f, 3000f, 0f);
            foreach (string effect in new[] { "HeadHitEffect", "BodyHitEffect", "BulletHit_Rock" })
                Resources.prefabs["Prefabs/Effect/" + effect] = root => root.AddComponent<AutoDeactive>().delayTime = 1.8f;
            foreach (string effect in new[] { "Zombie_Bomb_Effect", "BossWalkingEffect", "BossDefenceEffect" })
                Resources.prefabs["Prefabs/Effect/" + effect] = root => root.AddComponent<AutoDestroyObject>().delayTime = 1f;
        }

        /// <summary>
        /// The child is placed at a world position, and active defaults to true unless a caller
        /// passes false.
        /// </summary>
        static GameObject Trigger(Component parent, string name, string tag, Vector3 position, float radius, bool active = true)
        {
            GameObject trigger = Child(parent, name, active);
            trigger.tag = tag;
            trigger.transform.position = position;
            trigger.AddComponent<Collider>().radius = radius;
            return trigger;
        }

        static PathManager Path(Component parent, string name, params Vector3[] points)
        {
            PathManager path = Add<PathManager>(parent, name);
            // Waypoints become children named Waypoint_0, Waypoint_1 and so on, kept in the order
            // given.
            path.waypoints = points.Select((p, i) => { GameObject w = Child(path, "Waypoint_" + i); w.transform.position = p; return w.transform; }).ToArray();
            return path;
        }

        static void Zombie(string prefab, float speed, float hp, float damage)
        {
            Resources.prefabs["Prefabs/Zombie/" + prefab] = root =>
            {
                ZombieMoveController zombie = root.AddComponent<ZombieMoveController>();
                zombie.speed = speed;
                // defaultHp and hp start out equal.
                zombie.defaultHp = zombie.hp = hp;
                zombie.damage = damage;
                zombie.dieBombDamage = 50f;
                zombie.headShotScore = 20;
                zombie.bodyShotScore = 10;
                zombie.looptype = ZombieMoveController.LoopType.none;
                zombie.zombieObject = Child(zombie, "zombieObject");
                zombie.zombieObject.AddComponent<SkinnedMeshRenderer>();
                zombie.anim = Add<Animation>(zombie, "anim");
                // Only Zombie_Bomb gets an inactive ZombieDieBomb trigger of radius 15, linked
                // back to its own zombie.
                if (prefab == "Zombie_Bomb")
                {
                    GameObject bomb = Trigger(zombie, "Bomb", "ZombieDieBomb", Vector3.zero, 15f, false);
                    bomb.AddComponent<ZombieDieBombController>().zombieMoveController = zombie;
                }
            };
        }

        static void Map(string name)
        {
            InGameController game = new GameObject("InGameController").AddComponent<InGameController>();
            game.playerController = Add<PlayerController>(game, "playerController");
            game.playerController.playerCamera = new GameObject("PlayerCamera").AddComponent<Camera>();
            // The single-player result panel and the two multiplayer containers start inactive.
            game.resultContainer = Child(game, "resultContainer", false);
            game.resultSuccessTitle = Child(game.resultContainer.transform, "resultSuccessTitle");
            game.resultFailTitle = Child(game.resultContainer.transform, "resultFailTitle");
            game.resultMedalSprite = Add<UISprite>(game.resultContainer.transform, "resultMedalSprite");
            game.resultScoreLabel = Add<UILabel>(game.resultContainer.transform, "resultScoreLabel");
            game.resultRewardLabel = Add<UILabel>(game.resultContainer.transform, "resultRewardLabel");
            game.multiResultContainer = Add<MultiResultContainer>(game, "multiResultContainer", false);
            game.multiTopViewContainer = Add<MultiTopViewContainer>(game, "multiTopViewContainer", false);
            game.multiResultContainer.playerRankingObj = Children(Child(game.multiResultContainer, "playerRankingObj").transform, "Rank_0", "Rank_1", "Rank_2", "Rank_3");

            StageController stage = game.stageController = new GameObject("Stage").AddComponent<StageController>();
            stage.walkers = Child(stage, "Walkers");
            // Each lane path runs from the spawn at z = 200 through z = 100 to the barricade at z
            // = 0; Path_0 lies at x = -20.
            stage.zombieMovePath = lanes.Select((x, i) => Path(stage, "Path_" + i, new Vector3(x, 0, 200), new Vector3(x, 0, 100), new Vector3(x, 0, 0))).ToArray();
            // Three values, one for each lane path.
            stage.zombieMovePathPer = new[] { 33, 66, 100 }.ToList();
            // The boss path keeps to the centre lane and stops at z = 40, short of the barricade.
            stage.bossZombieMovePath = Path(stage, "BossPath", new Vector3(0, 0, 200), new Vector3(0, 0, 40));
            stage.barricade = Child(stage, "Barricade");
            stage.tntWarringDistance = 900f;

            TntBombController tnt = stage.tntBombController = Add<TntBombController>(stage, "TntBombController");
            // Each lane gets one inactive TNT trigger at z = 30 with radius 25, so it reaches from
            // z = 5 to z = 55.
            tnt.tntBomb = lanes.Select((x, i) => Trigger(tnt, "TntBomb_" + i, "TNT", new Vector3(x, 0, 30), 25f, false)).ToArray();
            // Three more inactive effect triggers per lane share that same spot and tag.
            tnt.tntBomb_Effect_Left = Enumerable.Range(0, 3).Select(i => Trigger(tnt, "Effect_Left_" + i, "TNT", new Vector3(lanes[0], 0, 30), 25f, false)).ToArray();
            tnt.tntBomb_Effect_Center = Enumerable.Range(0, 3).Select(i => Trigger(tnt, "Effect_Center_" + i, "TNT", new Vector3(lanes[1], 0, 30), 25f, false)).ToArray();
            tnt.tntBomb_Effect_Right = Enumerable.Range(0, 3).Select(i => Trigger(tnt, "Effect_Right_" + i, "TNT", new Vector3(lanes[2], 0, 30), 25f, false)).ToArray();

            // Bomb gets index 0 and Stop index 1, so their zones sit at z = 100 and z = 160 on the
            // centre lane.
            stage.mapGimmickController = new[] { MapGimmickType.Bomb, MapGimmickType.Stop }.Select((type, i) =>
            {
                MapGimmickController gimmick = Add<MapGimmickController>(stage, type + "Gimmick");
                gimmick.gimmickType = type;
                // Both zones carry the MapGimmickBomb tag whatever their type, and start inactive
                // until the gimmick is set off.
                gimmick.mapGimmickObject = Trigger(gimmick, "mapGimmickObject", "MapGimmickBomb", new Vector3(0, 0, 100 + 60 * i), 30f, false).AddComponent<MapGimmickObject>();
                return gimmick;
            }).ToArray();

            // Siblings in the three lanes share a name, so a command reaches one by index, as in
            // Stage/LongZone[1].
            foreach (float x in lanes)
            {
                // The long zone at z = 140 with radius 45 covers z = 95 to 185; the short zone at
                // z = 40 with radius 30 covers z = 10 to 70.
                Trigger(stage, "LongZone", "SurvivorsShotZoneLong", new Vector3(x, 0, 140), 45f);
                Trigger(stage, "ShortZone", "SurvivorsShotZoneShort", new Vector3(x, 0, 40), 30f);
                // A radius-2 trigger at the barricade line is tagged Player, or MiniGameDeadZone
                // on Map_Mini.
                Trigger(stage, name == "Map_Mini" ? "MiniGameDeadZone" : "Player", name == "Map_Mini" ? "MiniGameDeadZone" : "Player", new Vector3(x, 0, 0), 2f);
            }
            Engine.Fill(game);
            // loadingTopPanel is not assigned in this method, so its transform is read only after
            // Engine.Fill has run on the controller.
            Hide(game.loadingTopPanel.transform, game.barricadeDefenseAlarmController);
        }
    }
}
