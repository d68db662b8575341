/*
 * Drives the weapon screen: two equipped-weapon slots, a scrollable grid of weapons, a 3D preview
 * with ability gauges, and equip or buy buttons. Init rebuilds the grid, selects slot 1 and shows
 * its weapon; grid items report clicks through OnClickItem, which stores selectWeapon and
 * refreshes the preview and buttons. Equipping writes selectWeapon into the slot chosen by
 * OnClickCurrentWeaponSlot, saves, and rebuilds. Buying goes through popups given OnCharge or
 * BuyWeapon as callback names on this object, and BuyWeapon may start a cloud save that finishes
 * in EndCloudSave.
 */
using System.Collections.Generic;
using Assets.Scripts.Util;
using CodeStage.AntiCheat.ObscuredTypes;
using GameDataEditor;
using UnityEngine;
using Vectrosity;

public class WeaponViewContainer : MonoBehaviour
{
    #region 멤버 변수

    public GameObject[] currentWeapons;
    public GameObject[] currentWeaponSlotNumberLabel;
    public UILabel[] currentWeaponNameLabel;
    public UISprite[] currentWeaponIcon;
    public GameObject[] currentWeaponSelectBG;

    public UIScrollView scrollView;
    public UIGrid grid;

    public UILabel modelViewContainerNameLabel;

    public Transform modelViewPoint;
    public Transform modelPoint;

    public GameObject nowModelInView;

    public UISprite[] weaponDamageGage;
    public UISprite[] weaponFireRateGage;
    public UISprite[] weaponAccuracyGage;
    public UISprite[] weaponDistanceGage;
    public UILabel weaponClipSizeLabel;

    public UISprite weaponAbilityGameOnColor;
    public UISprite weaponAbilityGameOffColor;

    public GameObject equipWeaponButton;
    public GameObject buyWeaponButton;

    public GameObject centerPopupAttachUI;

    public UILabel packageItemLabel;

    #endregion

    #region Fields

    /// <summary>
    /// Weapon data for the two equipped slots as last read by SetWeaponList, with null for an empty
    /// slot; it has two entries, indexed by the same i as the user's currentWeapons.
    /// </summary>
    private readonly WeaponData[] userCurrentWeapon = new WeaponData[2];
    /// <summary>
    /// Grid items built by SetWeaponList, kept so OnClickItem can move the selection highlight
    /// between them.
    /// </summary>
    private readonly List<WeaponViewItemContainer> weaponViewItemContainers = new List<WeaponViewItemContainer>();

    /// <summary>
    /// The weapon last passed to OnClickItem; equip and buy both act on it.
    /// </summary>
    private WeaponData selectWeapon;
    /// <summary>
    /// 0 or 1, set by OnClickCurrentWeaponSlot; the slot OnEquipWeaponButton writes into.
    /// </summary>
    private int selectCurrentWeaponSlotNo;

    private int buyItemGold;
    private int buyItemCash;

    /// <summary>
    /// The currency found lacking in OnBuyWeaponButton, read later by OnCharge to pick the shop.
    /// </summary>
    private ShopData.ChargeType chargeTargetName = ShopData.ChargeType._Gold;

    #endregion

    #region 초기화 함수

    /// <summary>
    /// Activates the screen, rebuilds the grid, then highlights slot 1 and previews whatever is
    /// stored for it.
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(true);

        SetWeaponList();

        OnClickCurrentWeaponSlot(currentWeapons[0]);
        OnClickItem(userCurrentWeapon[0]);
    }

    private void SetWeaponList()
    {
        // Old items are destroyed and the list cleared so repeated rebuilds do not pile up;
        // Destroy is deferred to the end of the frame, so old children still exist while new ones
        // are added.
        foreach (Transform tr in grid.transform)
            Destroy(tr.gameObject);

        weaponViewItemContainers.Clear();

        //보유중인 슬롯1,2 무기를 보여주기
        for (var i = 0; i < Common.mainUserInfo.currentWeapons.Length; i++)
            if (Common.mainUserInfo.currentWeapons[i] > -1)
            {
                // A slot value above -1 is a weapon index: its name and thumbnail (prefName +
                // "Thum") fill the slot, and it is added to the grid ahead of all other weapons.
                userCurrentWeapon[i] = GameDataBase.GetInstance().GetWeaponData(Common.mainUserInfo.currentWeapons[i]);
                currentWeaponSlotNumberLabel[i].SetActive(false);
                currentWeaponNameLabel[i].gameObject.SetActive(true);
                currentWeaponIcon[i].gameObject.SetActive(true);
                currentWeaponNameLabel[i].text = userCurrentWeapon[i].name;
                currentWeaponIcon[i].spriteName = userCurrentWeapon[i].prefName + "Thum";
                var obj =
                    Instantiate(Common.ResourceLoad("Prefabs/UI/WeaponViewItemContainer", FileType.prefab),
                        grid.gameObject.transform) as GameObject;
                obj.GetComponent<WeaponViewItemContainer>().SetItem(userCurrentWeapon[i], OnClickItem);
                weaponViewItemContainers.Add(obj.GetComponent<WeaponViewItemContainer>());
            }
            else
            {
                // Empty slot: only the slot number label is shown.
                userCurrentWeapon[i] = null;
                currentWeaponSlotNumberLabel[i].SetActive(true);
                currentWeaponNameLabel[i].gameObject.SetActive(false);
                currentWeaponIcon[i].gameObject.SetActive(false);
            }


        //보유중인 무기
        for (var i = 0; i < GameDataBase.GetInstance().weaponDatase.Count; i++)
        {
            // Grid order is equipped weapons, then owned ones, then the rest; both equipped
            // indices are skipped here so they are not listed twice.
            var weaponData = GameDataBase.GetInstance().GetWeaponData(i);

            if (weaponData.index == Common.mainUserInfo.currentWeapons[0] ||
                weaponData.index == Common.mainUserInfo.currentWeapons[1])
                continue;

            // An ownership value of 0 means not owned; such weapons are left for the next loop.
            if (Common.mainUserInfo.weapon[weaponData.index] == 0)
                continue;
            {
                var obj =
                    Instantiate(Common.ResourceLoad("Prefabs/UI/WeaponViewItemContainer", FileType.prefab),
                        grid.gameObject.transform) as GameObject;
                obj.GetComponent<WeaponViewItemContainer>().SetItem(weaponData, OnClickItem);
                weaponViewItemContainers.Add(obj.GetComponent<WeaponViewItemContainer>());
            }
        }

        //잠겨있는 무기
        for (var i = 0; i < GameDataBase.GetInstance().weaponDatase.Count; i++)
        {
            var weaponData = GameDataBase.GetInstance().GetWeaponData(i);

            if (weaponData.index == Common.mainUserInfo.currentWeapons[0] ||
                weaponData.index == Common.mainUserInfo.currentWeapons[1])
                continue;

            // Weapons with ownership value 1 were listed by the previous loop and are skipped
            // here.
            if (Common.mainUserInfo.weapon[weaponData.index] == 1)
                continue;
            {
                var obj =
                    Instantiate(Common.ResourceLoad("Prefabs/UI/WeaponViewItemContainer", FileType.prefab),
                        grid.gameObject.transform) as GameObject;
                obj.GetComponent<WeaponViewItemContainer>().SetItem(weaponData, OnClickItem);
                weaponViewItemContainers.Add(obj.GetComponent<WeaponViewItemContainer>());
            }
        }

        // The scroll position is reset and the grid is asked to lay out its new children.
        scrollView.ResetPosition();
        grid.repositionNow = true;
    }

    #endregion

    #region 무기 슬롯 Slot1 Slot2

    /// <summary>
    /// Only the exact names Weapon_1 and Weapon_2 change anything; any other name leaves both the
    /// highlight and selectCurrentWeaponSlotNo as they were.
    /// </summary>
    public void OnClickCurrentWeaponSlot(GameObject weaponSlot)
    {
        if (weaponSlot.name == "Weapon_1")
        {
            currentWeaponSelectBG[0].SetActive(true);
            currentWeaponSelectBG[1].SetActive(false);
            selectCurrentWeaponSlotNo = 0;
        }
        else
        {
            if (weaponSlot.name == "Weapon_2")
            {
                currentWeaponSelectBG[0].SetActive(false);
                currentWeaponSelectBG[1].SetActive(true);
                selectCurrentWeaponSlotNo = 1;
            }
        }
    }

    #endregion

    #region 무기 선택

    /// <summary>
    /// The highlight uses reference equality on WeaponData, so only a grid item holding the very
    /// object passed here is selected.
    /// </summary>
    public void OnClickItem(WeaponData weaponData)
    {
        selectWeapon = weaponData;

        SetModelView(weaponData);
        SetWeaponAbility(weaponData);
        packageItemLabel.gameObject.SetActive(false);

        for (var i = 0; i < weaponViewItemContainers.Count; i++)
            if (weaponViewItemContainers[i].weaponData == weaponData)
                weaponViewItemContainers[i].SelectItem();
            else
                weaponViewItemContainers[i].NonSelectItem();

        // Below the unlock stage, neither button shows. An owned weapon shows equip unless it is
        // already in a slot. An unowned weapon shows a gold price if gold > 0, otherwise a dia
        // price; a package weapon shows only the package label.
        if (Common.mainUserInfo.currentStageIndex >= weaponData.unLockStageIndex)
        {
            if (Common.mainUserInfo.weapon[weaponData.index] > 0)
            {
                buyWeaponButton.gameObject.SetActive(false);
                packageItemLabel.gameObject.SetActive(false);

                if (weaponData.index == Common.mainUserInfo.currentWeapons[0] ||
                    weaponData.index == Common.mainUserInfo.currentWeapons[1])
                    equipWeaponButton.gameObject.SetActive(false);
                else
                    equipWeaponButton.gameObject.SetActive(true);
            }
            else
            {
                equipWeaponButton.gameObject.SetActive(false);
                // Gold takes precedence when both prices are set; for example, gold 1500 and dia
                // 20 shows "1,500" with the gold mark and gold-tinted background.
                if (weaponData.gold > 0 && !weaponData.isPackage)
                {
                    packageItemLabel.gameObject.SetActive(false);
                    buyWeaponButton.gameObject.SetActive(true);
                    buyWeaponButton.transform.Find("PriceLabel").GetComponent<UILabel>().text =
                        weaponData.gold.ToString("#,##0");
                    buyWeaponButton.transform.Find("Icon").GetComponent<UISprite>().spriteName = "Mark_Gold";
                    buyWeaponButton.transform.Find("Background").GetComponent<UISprite>().color =
                        NGUIMath.HexToColor(0xAED400FF);
                }
                else if (weaponData.dia > 0 && !weaponData.isPackage)
                {
                    packageItemLabel.gameObject.SetActive(false);
                    buyWeaponButton.gameObject.SetActive(true);
                    buyWeaponButton.transform.Find("PriceLabel").GetComponent<UILabel>().text =
                        weaponData.dia.ToString("#,##0");
                    buyWeaponButton.transform.Find("Icon").GetComponent<UISprite>().spriteName = "Mark_Dia";
                    buyWeaponButton.transform.Find("Background").GetComponent<UISprite>().color =
                        NGUIMath.HexToColor(0xFF49CDFF);
                }
                else if (weaponData.isPackage)
                {
                    buyWeaponButton.gameObject.SetActive(false);
                    packageItemLabel.gameObject.SetActive(true);
                }
                else
                {
                    packageItemLabel.gameObject.SetActive(false);
                    buyWeaponButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            buyWeaponButton.gameObject.SetActive(false);
            equipWeaponButton.gameObject.SetActive(false);
        }
    }

    public void SetModelView(WeaponData weaponData)
    {
        // A null weapon only hides the name label, and the previous model stays in place.
        if (weaponData == null)
        {
            modelViewContainerNameLabel.gameObject.SetActive(false);
        }
        else
        {
            modelViewContainerNameLabel.text = weaponData.name;


            // The previous preview model is destroyed before a new one is built from
            // "Prefabs/Weapon/" + prefName under modelViewPoint.
            if (null != nowModelInView)
                Destroy(nowModelInView);

            nowModelInView = Common.ResourceLoad("Prefabs/Weapon/" + weaponData.prefName, FileType.prefab) as GameObject;
            nowModelInView = Instantiate(nowModelInView, modelViewPoint);

            // Arm and hand parts under the child path named by weaponData.prefab are hidden when
            // present; ShootEffectController is found without a null check, so it must exist in
            // every weapon prefab.
            if(null != nowModelInView.transform.Find(weaponData.prefab + "/Arm"))
            {  
                nowModelInView.transform.Find(weaponData.prefab + "/Arm").gameObject.SetActive(false);
            }

            if(null != nowModelInView.transform.Find(weaponData.prefab + "/Hand_BonePelvis"))
            {  
                nowModelInView.transform.Find(weaponData.prefab + "/Hand_BonePelvis").gameObject.SetActive(false);
            }

            nowModelInView.transform.Find("ShootEffectController").gameObject.SetActive(false);

            // Per-weapon rotation, position and scale from the data fit each model to the preview
            // point.
            nowModelInView.transform.localRotation = Quaternion.Euler(weaponData.modelRotationX,
                weaponData.modelRotationY, weaponData.modelRotationZ);
            nowModelInView.transform.localPosition = new Vector3(weaponData.modelPositionX, weaponData.modelPositionY,
                weaponData.modelPositionZ);
            nowModelInView.transform.localScale = new Vector3(weaponData.modelScaleX, weaponData.modelScaleY,
                weaponData.modelScaleZ);

            // Restarts the preview animation from time 0 on layer 0 each time a weapon is shown.
            modelViewPoint.GetComponent<Animator>().Play("Rifle_ModelPointsAnimation", 0, 0f);
        }
    }

    public void SetWeaponAbility(WeaponData weaponData)
    {
        // Each gauge has 10 segments, and segment i is lit when the display value exceeds i; for
        // example, damageDisplayGage 3 lights segments 0–2 and dims 3–9. Values of 10 or more
        // light all segments and 0 or less light none; each gauge array needs at least 10 entries.
        for (var i = 0; i < 10; i++)
        {
            if (weaponData.damageDisplayGage > i)
                weaponDamageGage[i].color = weaponAbilityGameOnColor.color;
            else
                weaponDamageGage[i].color = weaponAbilityGameOffColor.color;

            if (weaponData.fireRateDisplayGage > i)
                weaponFireRateGage[i].color = weaponAbilityGameOnColor.color;
            else
                weaponFireRateGage[i].color = weaponAbilityGameOffColor.color;

            if (weaponData.accuracyDisplayGage > i)
                weaponAccuracyGage[i].color = weaponAbilityGameOnColor.color;
            else
                weaponAccuracyGage[i].color = weaponAbilityGameOffColor.color;

            if (weaponData.distanceDisplayGage > i)
                weaponDistanceGage[i].color = weaponAbilityGameOnColor.color;
            else
                weaponDistanceGage[i].color = weaponAbilityGameOffColor.color;
        }

        weaponClipSizeLabel.text = weaponData.bulletCount.ToString();
    }

    #endregion

    #region 무기 장착 && 무기 구매

    public void OnEquipWeaponButton()
    {
        // Does nothing for a weapon the user does not own.
        if (Common.mainUserInfo.weapon[selectWeapon.index] <= 0)
            return;

        // The chosen slot is overwritten and saved before the rebuild, so the slots and grid
        // labels read the updated state.
        Common.mainUserInfo.currentWeapons[selectCurrentWeaponSlotNo] = selectWeapon.index;

        Common.mainUserInfo.SaveData();

        // Rebuilding and reselecting refresh both slots, the grid's slot labels and the buttons.
        SetWeaponList();
        OnClickItem(selectWeapon);
        equipWeaponButton.gameObject.SetActive(false);
    }

    public void OnBuyWeaponButton()
    {
        buyItemGold = 0;
        buyItemCash = 0;

        buyItemGold = selectWeapon.gold;
        buyItemCash = selectWeapon.dia;

        // Gold is checked before dia. A shortfall sets chargeTargetName first, so the OK/Cancel
        // popup, which is given OnCharge as its callback name, opens the right shop.
        if (buyItemGold > 0 && buyItemGold > Common.mainUserInfo.gold)
        {
            chargeTargetName = ShopData.ChargeType._Gold;
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("UI_NotEnoughGoldDesc"), PopupType.MB_OKCancle, gameObject, "OnCharge");
            return;
        }

        if (buyItemCash > 0 && buyItemCash > Common.mainUserInfo.cash)
        {
            chargeTargetName = ShopData.ChargeType._Dia;
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("UI_NotEnoughCashDesc"), PopupType.MB_OKCancle, gameObject, "OnCharge");
            return;
        }


        // With enough currency, a confirm popup names the weapon and is given BuyWeapon as its
        // callback name.
        var itemTitle = selectWeapon.name;
        PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
            string.Format(StringDatabase.GetString("UI_BuyItemDesc"), itemTitle), PopupType.MB_OKCancle, gameObject,
            "BuyWeapon");
    }

    public void BuyWeapon()
    {
        // Ownership and currency change through BuyItem, then the lobby's user info display is
        // refreshed.
        Common.mainUserInfo.BuyItem(ItemType.Weapon, selectWeapon.index, 1);
        MainLobbyController._instance.UpdateUserInfo();

        // When the game service is connected, loading is shown and the completion popup waits for
        // EndCloudSave; otherwise it appears at once with the weapon name in green markup.
        if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
        {
            SetLoding();
            GameCloudSaveManager.Instance.SaveToCloud(gameObject, "EndCloudSave", true);
        }
        else
        {
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
                "[00ff00][" + selectWeapon.name + "][-]\n" + StringDatabase.GetString("UI_BuyItemCompleteDesc"),
                PopupType.MB_OK);
        }

        // Runs in both branches without waiting for the cloud save, so the grid shows the weapon
        // as owned right away.
        SetWeaponList();
        OnClickItem(selectWeapon);
    }

    #endregion

    /// <summary>
    /// Grid children are destroyed here, and Init rebuilds them on the next open.
    /// </summary>
    public void OnClose()
    {
        this.gameObject.SetActive(false);
        foreach (Transform tr in this.grid.transform)
            Destroy(tr.gameObject);
    }

    /// <summary>
    /// The button's name is parsed as a ShopData.ChargeType member, so it must match one of those
    /// names exactly.
    /// </summary>
    public void OnChargeButton(UIButton button)
    {
        var chargeScene =
           Instantiate(Common.ResourceLoad("Prefabs/UI/ChargeShopContainer", FileType.prefab), Vector3.zero, Quaternion.identity,
               this.centerPopupAttachUI.transform) as GameObject;
        // The shop is scaled to 0.935, centered under centerPopupAttachUI, and given
        // UpdateUserCoin on this object as its callback name.
        chargeScene.transform.localScale = new Vector3(0.935f, 0.935f, 1f);
        chargeScene.transform.localPosition = Vector3.zero;
        chargeScene.GetComponent<ChargeShopContainer>().SetShopData(EnumUtil<ShopData.ChargeType>.Parse(button.name), 
            this.gameObject, "UpdateUserCoin", true);
    }

    public void OnCharge()
    {
        if (MainLobbyController._instance != null)
        {
            // chargeTargetName was set by OnBuyWeaponButton before its popup. The lobby gets a new
            // GameObject named after that type, destroyed once the lobby has read its name.
            GameObject chargeButton = new GameObject(chargeTargetName.ToString());
            MainLobbyController._instance.OnChargeButton(chargeButton);
            Destroy(chargeButton);
        }
        else
        {
            // Outside the lobby the shop is opened here, as in OnChargeButton but using the stored
            // chargeTargetName.
            var chargeScene =
           Instantiate(Common.ResourceLoad("Prefabs/UI/ChargeShopContainer", FileType.prefab), Vector3.zero, Quaternion.identity,
               this.centerPopupAttachUI.transform) as GameObject;
            chargeScene.transform.localScale = new Vector3(0.935f, 0.935f, 1f);
            chargeScene.transform.localPosition = Vector3.zero;
            chargeScene.GetComponent<ChargeShopContainer>().SetShopData(chargeTargetName, this.gameObject, "UpdateUserCoin", true);
        }
    }

    /// <summary>
    /// In-game, each call flips the loading panel, so with the panel starting hidden, BuyWeapon's
    /// call shows it and EndCloudSave's call hides it; the two calls must stay paired.
    /// </summary>
    public void SetLoding()
    {
        if (null != MainLobbyController._instance)
        {
            MainLobbyController._instance.SetLoading();
        }
        else
        {
            if (Common.InGameController.loadingTopPanel.activeInHierarchy)
                Common.InGameController.loadingTopPanel.SetActive(false);
            else
                Common.InGameController.loadingTopPanel.SetActive(true);
        }
    }

    /// <summary>
    /// SaveToCloud callback: a second SetLoding call ends the loading state started in BuyWeapon,
    /// then the completion message is shown along with the save result text.
    /// </summary>
    public void EndCloudSave(string endCloudSaveResultDesc)
    {
        SetLoding();

        PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
            StringDatabase.GetString("UI_BuyItemCompleteDesc") + " \n" + endCloudSaveResultDesc, PopupType.MB_OK);
    }
}
