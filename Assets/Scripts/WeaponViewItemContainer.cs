/*
 * Shows one weapon entry in the weapon grid. SetItem stores the data and click callback, fills the
 * name and thumbnail, and sets the lock overlay: shown with a stage label below the unlock stage,
 * forced on with a package label for package weapons, after which SetEquipItem may lift it. A
 * click calls the callback first, then shows the highlight.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameDataEditor;
using UnityEngine;
using Vectrosity;

public class WeaponViewItemContainer : MonoBehaviour
{
    #region Fields

    public WeaponData weaponData;
    public UILabel weaponNameLabel;
    public UISprite weaponIcon;
    public GameObject weaponSelectBG;

    public GameObject lockObject;
    public UILabel weaponSlotLabel;
    public UILabel weaponOwnedLabel;

    public UILabel unLockStageLabel;
    public UILabel unLockPackageLabel;

    System.Action<WeaponData> clickCallback;

    #endregion

    #region Methods

    public void SetItem(WeaponData weaponData, System.Action<WeaponData> clickCallback)
    {
        this.weaponData = weaponData;
        this.clickCallback = clickCallback;

        weaponNameLabel.text = weaponData.name;
        weaponIcon.spriteName = weaponData.prefName + "Thum";

        if(Common.mainUserInfo.currentStageIndex >= weaponData.unLockStageIndex)
        {
            this.lockObject.SetActive(false);

        }
        else
        {
            this.lockObject.SetActive(true);
            this.unLockStageLabel.gameObject.SetActive(true);
            this.unLockPackageLabel.gameObject.SetActive(false);
            this.unLockStageLabel.text = StringDatabase.GetString("UI_Stage") + " " + weaponData.unLockStageIndex;
        }

        // Package weapons are locked after the stage check, overriding it; SetEquipItem below
        // unlocks them only when equipped or owned.
        if(weaponData.isPackage)
        {
            this.lockObject.SetActive(true);

            this.unLockStageLabel.gameObject.SetActive(false);
            this.unLockPackageLabel.gameObject.SetActive(true);
        }

        SetEquipItem();
        NonSelectItem();

    }

    public void OnClickItem()
    {
        this.clickCallback(this.weaponData);
        
        this.weaponSelectBG.SetActive(true);
    }

    public void SelectItem()
    {
        this.weaponSelectBG.SetActive(true);
    }

    public void NonSelectItem()
    {
        this.weaponSelectBG.SetActive(false);     
    }

    /// <summary>
    /// An equipped weapon shows "SLOT n" (1-based), hides the owned label, drops the lock and ends
    /// the loop. Each non-matching slot hides the slot label and shows the owned label when the
    /// ownership value is 1, which also unlocks a package weapon. For example, currentWeapons {4,
    /// 7} with index 7: i=0 may show the owned label, then i=1 shows "SLOT 2" and hides it.
    /// </summary>
    public void SetEquipItem()
    {
        for (int i = 0; i < Common.mainUserInfo.currentWeapons.Length; i++)
        {
            if (this.weaponData.index == Common.mainUserInfo.currentWeapons[i])
            {
                this.weaponSlotLabel.gameObject.SetActive(true);
                this.weaponSlotLabel.text = "SLOT " + (i + 1);
                this.weaponOwnedLabel.gameObject.SetActive(false);
                this.lockObject.SetActive(false);
                break;
            }
            else
            {
                this.weaponSlotLabel.gameObject.SetActive(false);

                if (Common.mainUserInfo.weapon[weaponData.index] == 1)
                {
                    this.weaponOwnedLabel.gameObject.SetActive(true);

                    if(weaponData.isPackage)
                    {
                        this.lockObject.SetActive(false);
                    }
                }
                else
                {
                    this.weaponOwnedLabel.gameObject.SetActive(false);

                }
            }
        }
    }

    #endregion
}
