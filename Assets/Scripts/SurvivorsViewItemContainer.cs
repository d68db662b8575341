/*
 * Fills one survivor card in a list from SurvivorCardData and reports clicks back to whoever built
 * the card. SetItem must run first: it stores the data and callback, shows the background pair for
 * the card's rarity, writes the icon and three percentage labels, marks the equipped slot and
 * clears the selection line. Child objects are looked up by name on every call, so the prefab
 * needs children with exactly these names. The ComposeEquipBG overlay, toggled by
 * SelectComposeEquip and NonSelectComposeEquip, blocks clicks while it is shown.
 */
#region Using Directives

using GameDataEditor;

using UnityEngine;

using Vectrosity;

#endregion

public class SurvivorsViewItemContainer: MonoBehaviour
{
    #region Properties

    public SurvivorCardData survivorCardData;
    public GameObject selectBG;
    private System.Action<SurvivorCardData, SurvivorsViewItemContainer> clickCallback;

    #endregion

    #region Methods

    public void SetItem(SurvivorCardData survivorCardData, System.Action<SurvivorCardData, SurvivorsViewItemContainer> clickCallback)
    {
        this.survivorCardData = survivorCardData;

        this.clickCallback = clickCallback;

        // Every rarity background is hidden first so a reused card never shows two at once; a
        // rarity outside the three checked values leaves all six hidden.
        this.gameObject.transform.Find("ComposeEquipBG").gameObject.SetActive(false);
        this.gameObject.transform.Find("NORMAL_BG").gameObject.SetActive(false);
        this.gameObject.transform.Find("GOLD_BG").gameObject.SetActive(false);
        this.gameObject.transform.Find("ULTRA_BG").gameObject.SetActive(false);
        this.gameObject.transform.Find("NORMAL_AbilityBG").gameObject.SetActive(false);
        this.gameObject.transform.Find("GOLD_AbilityBG").gameObject.SetActive(false);
        this.gameObject.transform.Find("ULTRA_AbilityBG").gameObject.SetActive(false);

        if (survivorCardData.rareType == SurvivorCardRareType.NORMAL)
        {
            this.gameObject.transform.Find("NORMAL_BG").gameObject.SetActive(true);
            this.gameObject.transform.Find("NORMAL_AbilityBG").gameObject.SetActive(true);
        }else
        if (survivorCardData.rareType == SurvivorCardRareType.GOLD)
        {
            this.gameObject.transform.Find("GOLD_BG").gameObject.SetActive(true);
            this.gameObject.transform.Find("GOLD_AbilityBG").gameObject.SetActive(true);
        }else 
        if (survivorCardData.rareType == SurvivorCardRareType.ULTRA)
        {
            this.gameObject.transform.Find("ULTRA_BG").gameObject.SetActive(true);
            this.gameObject.transform.Find("ULTRA_AbilityBG").gameObject.SetActive(true);
        }
        
        // The sprite name is taken straight from the card's name, so the atlas needs a sprite with
        // that exact name.
        this.gameObject.transform.Find("Icon").GetComponent<UISprite>().spriteName = survivorCardData.name;
        this.gameObject.transform.Find("ShortPer").GetComponent<UILabel>().text = survivorCardData.shortPer.ToString();
        this.gameObject.transform.Find("LongPer").GetComponent<UILabel>().text = survivorCardData.longPer.ToString();
        this.gameObject.transform.Find("RewardPer").GetComponent<UILabel>().text = survivorCardData.rewardPer.ToString();

        this.gameObject.transform.Find("CountLabel").gameObject.SetActive(false);

        // The slot label is refreshed from the current user data and the selection line is
        // cleared, so a freshly set card starts unselected.
        SetEquipItem();
        NonSelectItem();
    }

    public void OnClickItem()
    {
        // While the compose overlay is active, the click does nothing: neither the callback nor
        // SelectItem runs.
        if (this.gameObject.transform.Find("ComposeEquipBG").gameObject.activeInHierarchy)
            return;

        // The callback runs before SelectItem, so if it turns this card's selection line off, the
        // line is switched back on right after.
        clickCallback(this.survivorCardData, this);

        SelectItem();
    }

    public void SelectItem()
    {
        this.gameObject.transform.Find("SelectLine").gameObject.SetActive(true);
    }

    public void NonSelectItem()
    {
        this.gameObject.transform.Find("SelectLine").gameObject.SetActive(false);
    }

    public void SelectComposeEquip()
    {
        this.gameObject.transform.Find("ComposeEquipBG").gameObject.SetActive(true);
    }

    public void NonSelectComposeEquip()
    {
        this.gameObject.transform.Find("ComposeEquipBG").gameObject.SetActive(false);
    }

    public void SetEquipItem()
    {
        // On each non-matching slot the label is hidden; on a match it is shown with the 1-based
        // slot number and the loop stops. For example, currentSurvivors {5, 9} with index 9 hides
        // the label at i=0 and then shows "SLOT 2". With an empty array the label keeps its
        // previous state.
        for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
        {
            if (this.survivorCardData.index == Common.mainUserInfo.currentSurvivors[i])
            {
                this.gameObject.transform.Find("EquipSlotLabel").gameObject.SetActive(true);
                this.gameObject.transform.Find("EquipSlotLabel").GetComponent<UILabel>().text = "SLOT " + (i+1);
                break;
            }
            else
            {
                this.gameObject.transform.Find("EquipSlotLabel").gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
