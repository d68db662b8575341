// Scene setup: what each scene holds, built by code since no scene file can be read here. Only what
// the game's code reads is set: names it parses, array lengths, tags, colliders, paths and which
// objects start hidden. Every other reference the editor would have set is a blank placeholder.
using System;
using System.Linq;
using CodeStage.AntiCheat.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>A fresh start of the game at the named scene.</summary>
        public static void Start(string scene)
        {
            // Engine.Reset runs before anything is registered. LoadScene comes after every
            // registration, so the builder for the named scene is already in SceneManager.scenes
            // when it is asked for.
            Engine.Reset();
            SceneManager.scenes["ActExample"] = ActExample;
            SceneManager.scenes["Intro"] = Intro;
            SceneManager.scenes["Lobby"] = Lobby;
            RegisterMaps();
            SceneManager.LoadScene(scene);
        }

        /// <summary>
        /// Makes a named object under parent. SetParent with worldPositionStays false keeps the
        /// child's local position, rotation and scale relative to the parent instead of preserving
        /// a world pose. SetActive(false) clears only this object's own flag, so anything added
        /// under it later is hidden with it. Callers pass a Transform when the parent is a
        /// GameObject, which works because Transform is a Component.
        /// </summary>
        static GameObject Child(Component parent, string name, bool active = true)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child;
        }

        /// <summary>
        /// Builds the child as Child does, adds T to it and returns that component. The caller can
        /// then both store it in a typed field and use it as the parent of further children.
        /// </summary>
        static T Add<T>(Component parent, string name, bool active = true) where T : Component
        {
            return Child(parent, name, active).AddComponent<T>();
        }

        /// <summary>
        /// Makes one active child per name, in argument order, so index i of the result holds
        /// names[i]. An empty name list adds nothing and gives an empty array.
        /// </summary>
        static GameObject[] Children(Component parent, params string[] names)
        {
            return names.Select(name => Child(parent, name)).ToArray();
        }

        /// <summary>
        /// Makes count children named name_0 to name_(count-1), each carrying T. For example,
        /// Many&lt;UISprite&gt;(weapons, "weaponDamageGage", 10) makes weaponDamageGage_0 through
        /// weaponDamageGage_9. A count of zero gives an empty array.
        /// </summary>
        static T[] Many<T>(Component parent, string name, int count) where T : Component
        {
            return Enumerable.Range(0, count).Select(i => Add<T>(parent, name + "_" + i)).ToArray();
        }

        /// <summary>
        /// Deactivates the whole GameObject of each component, not just the component, so
        /// everything under it is inactive in the hierarchy too. Taking Components lets callers
        /// pass containers and Transforms alike.
        /// </summary>
        static void Hide(params Component[] components)
        {
            foreach (Component c in components) c.gameObject.SetActive(false);
        }

        /// <summary>
        /// The Cube gets ActRotatorExample through the component list of the GameObject
        /// constructor.
        /// </summary>
        static void ActExample()
        {
            new GameObject("Cube", typeof(ActRotatorExample));
        }

        static void Intro()
        {
            IntroLoading intro = new GameObject("Intro").AddComponent<IntroLoading>();
            // The dialog starts hidden. Its two highlight objects are made under the dialog's
            // transform and also start hidden.
            intro.applyTextDialog = Child(intro, "applyTextDialog", false);
            intro.topSelected = Child(intro.applyTextDialog.transform, "topSelected", false);
            intro.bottomSelected = Child(intro.applyTextDialog.transform, "bottomSelected", false);
            // Fill comes after the fields set by hand. The Hide below reads gdprController, which
            // this method never assigns, so that call has to stay after Fill.
            Engine.Fill(intro);
            Hide(intro.gdprController.gdprConsentObject.transform, intro.gdprController.settingGDPRCheckObject.transform,
                intro.gdprController.settingGDPRAppCloseObject.transform);
        }

        static void Lobby()
        {
            MainLobbyController lobby = new GameObject("Lobby").AddComponent<MainLobbyController>();
            // Four lobby buttons sit under one Buttons object, at indexes 0 to 3 in the order
            // Battle, Weapon, Survivor, Store.
            lobby.mainLobbyButtons = Children(Child(lobby, "Buttons").transform, "Battle", "Weapon", "Survivor", "Store");
            // One charge button per name of ShopData.ChargeType, in the order Enum.GetNames
            // returns, which sorts by the constants' values. chargeShopContainer.mainButtons below
            // is built from the same names, so both arrays have the same length.
            lobby.chargeButton = Children(Child(lobby, "ChargeButtons").transform, Enum.GetNames(typeof(ShopData.ChargeType)));
            lobby.loadingTopPanel = Child(lobby, "loadingTopPanel", false);

            WeaponViewContainer weapons = lobby.weaponViewContainer = Add<WeaponViewContainer>(lobby, "weaponViewContainer", false);
            // Each per-slot array of the weapon view has length 2, one entry per current weapon
            // slot. Each stat gauge below gets 10 sprites.
            weapons.currentWeapons = Children(Child(weapons, "currentWeapons").transform, "Weapon_1", "Weapon_2");
            weapons.currentWeaponSlotNumberLabel = Children(Child(weapons, "currentWeaponSlotNumberLabel").transform, "Slot_1", "Slot_2");
            weapons.currentWeaponNameLabel = Many<UILabel>(weapons, "currentWeaponNameLabel", 2);
            weapons.currentWeaponIcon = Many<UISprite>(weapons, "currentWeaponIcon", 2);
            weapons.currentWeaponSelectBG = Children(Child(weapons, "currentWeaponSelectBG").transform, "SelectBG_1", "SelectBG_2");
            weapons.weaponDamageGage = Many<UISprite>(weapons, "weaponDamageGage", 10);
            weapons.weaponFireRateGage = Many<UISprite>(weapons, "weaponFireRateGage", 10);
            weapons.weaponAccuracyGage = Many<UISprite>(weapons, "weaponAccuracyGage", 10);
            weapons.weaponDistanceGage = Many<UISprite>(weapons, "weaponDistanceGage", 10);

            SurvivorsViewContainer survivors = lobby.survivorsViewContainer = Add<SurvivorsViewContainer>(lobby, "survivorsViewContainer", false);
            // One tab per TapType name, in the order Enum.GetNames returns.
            survivors.tapButton = Children(Child(survivors, "tapButton").transform, Enum.GetNames(typeof(TapType)));
            // Six current slots, three compose slots, and two panels (current and compose).
            survivors.currentSurvivors = Children(Child(survivors, "currentSurvivors").transform, "Current_1", "Current_2", "Current_3", "Current_4", "Current_5", "Current_6");
            survivors.composeSurvivors = Children(Child(survivors, "composeSurvivors").transform, "Compose_1", "Compose_2", "Compose_3");
            survivors.survivorsPanel = Children(Child(survivors, "survivorsPanel").transform, "CurrentPanel", "ComposePanel");

            LobbyMultiViewContainer multi = lobby.lobbyMultiViewContainer = Add<LobbyMultiViewContainer>(lobby, "lobbyMultiViewContainer", false);
            // Every per-player array in this container has length 4, so index i in each one refers
            // to the same seat.
            multi.player_Icon = Many<UITexture>(multi, "player_Icon", 4);
            multi.player_NameLabel = Many<UILabel>(multi, "player_NameLabel", 4);
            multi.player_flag = Many<UISprite>(multi, "player_flag", 4);
            multi.player_waitObjects = Children(Child(multi, "player_waitObjects").transform, "Wait_1", "Wait_2", "Wait_3", "Wait_4");
            multi.player_RollingSprite = Children(Child(multi, "player_RollingSprite").transform, "Rolling_1", "Rolling_2", "Rolling_3", "Rolling_4");

            ChargeShopContainer charge = lobby.chargeShopContainer = Add<ChargeShopContainer>(lobby, "chargeShopContainer", false);
            charge.mainButtons = Children(Child(charge, "mainButtons").transform, Enum.GetNames(typeof(ShopData.ChargeType)));
            // Both fields hold the same GameObject, so showing or hiding it through either
            // container changes it for the other too.
            charge.loadingTopPanel = lobby.loadingTopPanel;

            // Fill runs after the fields set by hand and before the lines below. Those lines read
            // stageViewContainer, crossBannertopRightAnchor and settingContainer, none of which
            // this method assigns.
            Engine.Fill(lobby);
            // Pre and Next are built under a Select object inside the stage view. The returned
            // array is not kept; the objects exist only as children.
            Children(Child(lobby.stageViewContainer, "Select").transform, "Pre", "Next");
            Add<CrossMainBannerController>(lobby.crossBannertopRightAnchor, "CrossMainBanner");
            // One child per LanguageType name is made directly under the language picker.
            Children(lobby.settingContainer.languageTypeSelect.transform, Enum.GetNames(typeof(LanguageType)));
            // Deactivation comes after Fill and all the building above. Some entries, such as
            // tutorialObject, abilityInfoObject and waitingPlayerLoading, belong to containers
            // that were created inactive. Hiding them sets their own flags, so they stay hidden
            // when their container is later shown.
            Hide(lobby.stageViewContainer, lobby.battleViewContainer, lobby.settingContainer, lobby.itemShopContainer,
                lobby.packageShopContainer, lobby.crossPromotionBannerPanel, lobby.stageViewContainer.stageInfoPopup.transform,
                lobby.settingContainer.languageTypeSelect.transform, lobby.settingContainer.gdprController.settingGDPRCheckObject.transform,
                lobby.settingContainer.gdprController.settingGDPRAppCloseObject.transform,
                lobby.settingContainer.gdprController.gdprConsentObject.transform, survivors.tutorialObject.transform,
                survivors.abilityInfoObject.transform, survivors.composeDisplayPanel.transform, lobby.itemShopContainer.gachaDisplayPanel.transform,
                multi.waitingPlayerLoading.transform);
        }
    }
}
