/*
 * Runs the survivor screen's two tabs. On the equip tab, owned survivors fill the player's current
 * slots. On the compose tab, two owned survivors are traded, for gold, for a random one the player
 * does not own. Tab clicks go through OnTapButton, which redraws the slots and starts the SetList
 * coroutine to rebuild or re-filter the scrolling card list. Card clicks arrive in OnClickItem,
 * which equips the card or drops it into a free compose slot. These paths share the selection
 * fields, the list of created items, and Common.mainUserInfo, which holds owned counts, equipped
 * indexes and gold. OnComposeButton gates a confirm dialog whose BuyCompose callback runs the
 * OnComposeStart roll and animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Init is the entry point that shows the screen and opens the equip tab; the other public methods
/// are handlers that act on the fields below and on the shared user data.
/// </summary>
public class SurvivorsViewContainer : MonoBehaviour
{
    #region ## Variable ##

    /// <summary>
    /// Two tab objects: index 0 opens the equip view and index 1 the compose view. Each has
    /// "Select" and "NonSelect" children that OnTapButton toggles to mark the open tab.
    /// </summary>
    public GameObject[] tapButton;
    /// <summary>
    /// One equip slot object per position. OnTapButton walks this array by index into both
    /// userCurrentSurvivorCardData, which has six entries, and
    /// Common.mainUserInfo.currentSurvivors, so it is expected to hold no more entries than either.
    /// </summary>
    public GameObject[] currentSurvivors;
    /// <summary>
    /// Compose slot objects. Indexes 0 and 1 are the two inputs the player fills. Index 2 only
    /// displays the composed result, and OnClickComposeSlot ignores clicks on it.
    /// </summary>
    public GameObject[] composeSurvivors;
    /// <summary>
    /// Tab panels in the same order as tapButton; OnTapButton keeps exactly one of the two active.
    /// </summary>
    public GameObject[] survivorsPanel;
    /// <summary>
    /// Scroll view around grid; its position is reset after every list rebuild, filter change or
    /// sort so the view snaps to the current items.
    /// </summary>
    public UIScrollView scrollView;
    /// <summary>
    /// Parent of every instantiated list item; SetList destroys and recreates its children on a
    /// full rebuild.
    /// </summary>
    public UIGrid grid;
    /// <summary>
    /// Grid laying out the compose slots; it is re-enabled and repositioned each time a compose
    /// slot is filled or emptied.
    /// </summary>
    public UIGrid composeSurvivorPanelGrid;
    /// <summary>
    /// Ability labels filled by SetAbility from the totals that GameManager computes over the
    /// equipped survivors.
    /// </summary>
    public UILabel abilityShooterLabel;
    public UILabel abilityMeleeLabel;
    public UILabel abilityBoostLabel;
    /// <summary>
    /// Action buttons that are hidden whenever the tab changes; composeButton is shown only while
    /// both compose input slots hold a survivor.
    /// </summary>
    public GameObject equipButton;
    public GameObject composeEquipButton;
    public GameObject composeButton;
    /// <summary>
    /// Result panel that OnComposeStart fills and animates and OnCloseComposeDisplayPanel hides
    /// again.
    /// </summary>
    public GameObject composeDisplayPanel;
    public GameObject abilityInfoObject;

    /// <summary>
    /// Card last clicked in the list; cleared on each tab switch and read by OnEquipButton and
    /// OnComposeEquipButton, which do nothing while it is null.
    /// </summary>
    SurvivorCardData selectSurvivorCardData;
    /// <summary>
    /// Card data of the six equip slots at the same positions as currentSurvivors; an entry is null
    /// where that position holds -1.
    /// </summary>
    SurvivorCardData[] userCurrentSurvivorCardData = new SurvivorCardData[6];
    /// <summary>
    /// Card data of the two compose inputs, written only by SetComposeSlot for index 0 or 1.
    /// Emptying a slot does not clear its entry, so OnComposeStart relies on OnComposeButton having
    /// checked equipComposeItemContainer first.
    /// </summary>
    SurvivorCardData[] selectComposeSurvivorCardData = new SurvivorCardData[2];
    /// <summary>
    /// List item currently highlighted; each new selection first unhighlights it, and tab switches
    /// drop it.
    /// </summary>
    SurvivorsViewItemContainer beforSurvivorsViewItemContainer;
    /// <summary>
    /// List items moved into compose input slots 0 and 1, hidden from the list while they sit
    /// there. Through the methods below, an entry is filled when its slot is filled and nulled when
    /// the item is put back.
    /// </summary>
    SurvivorsViewItemContainer[] equipComposeItemContainer = new SurvivorsViewItemContainer[2];
    /// <summary>
    /// Every item created by the last full rebuild, in creation order: equipped survivors first,
    /// then the other owned ones.
    /// </summary>
    List<SurvivorsViewItemContainer> survivorsViewItemContainers = new List<SurvivorsViewItemContainer>();
    /// <summary>
    /// Open tab; SetList and OnClickItem branch on it to decide between equipping and composing.
    /// </summary>
    TapType tapType = TapType.CURRENT;
    /// <summary>
    /// Equip slot last clicked or last filled; OnEquipButton resets it to -1 while searching for a
    /// free position.
    /// </summary>
    int selectCurrentSlotNo = 0;
    /// <summary>
    /// Compose input slot last clicked or last filled, 0 or 1, or -1 during OnComposeEquipButton's
    /// search.
    /// </summary>
    int selectComposeSlotNo = 0;
    /// <summary>
    /// Tab currently open. OnTapButton ignores a click on this same tab, so code that needs a
    /// forced refresh sets it to null first.
    /// </summary>
    public GameObject selectTapButton;
    /// <summary>
    /// When true, the next OnTapButton destroys and recreates the whole list, then clears the flag;
    /// it starts true so the first opening builds the list.
    /// </summary>
    public bool isListReset = true;

    public GameObject sortButton;
    /// <summary>
    /// Arrow image whose rotation is set whenever the sort direction changes.
    /// </summary>
    public GameObject sortSprite;
    
    public GameObject tutorialObject;      // 투토리얼 담당하는 오브젝트
    
    /// <summary>
    /// Four tutorial steps shown one at a time, from popup 1 to popup 4, by ShowTutorial and the
    /// OnNextTuto handlers.
    /// </summary>
    public GameObject tutoPopup1;
    public GameObject tutoPopup2;
    public GameObject tutoPopup3;
    public GameObject tutoPopup4;
    
    public GameObject tutorialClickBGEquip_1;
    public GameObject tutorialClickBGEquip_2;
    public GameObject tutorialClickBGEquipBack;
    public GameObject tutorialClickBGGoCompos;
    public GameObject tutorialClickBGCompos;
    
    /// <summary>
    /// Only 0 or 1 is ever assigned. While it is 1, SetList names new unequipped items with the
    /// rarity numbers 1 and 3 swapped, and OnRareSort flips it on each press.
    /// </summary>
    int sortChange;          // 정렬 버튼 눌렀을 때 , 내림 or 올림 구분

    
    
    
    #endregion

    #region ## Function ##

    /// <summary>
    /// Prepares the screen each time it is opened, hiding ability info, showing the object and
    /// forgetting any highlighted item before the equip tab is opened.
    /// </summary>
    public void Init()
    {
        abilityInfoObject.SetActive(false);
        gameObject.SetActive(true);
        beforSurvivorsViewItemContainer = null;

        // Compose price shown with thousands separators and no decimals, so a price of 12000 reads
        // "12,000".
        this.composeButton.transform.Find("Price").GetComponent<UILabel>().text = GameDataBase.GetInstance().survivorComposePrice.ToString("#,##0");

        // Opens the equip tab. If the screen was last left on that tab, selectTapButton already
        // equals it and OnTapButton returns at once without redrawing.
        this.OnTapButton(this.tapButton[0]);

        // Sort direction returns to 0 and the arrow is rotated to match.
        sortChange = 0;
        sortSprite.transform.localRotation = new Quaternion(0,0,180,1);
    }

    /// <summary>
    /// Switches to the given tab: clears the selection and action buttons, redraws that tab's
    /// slots, then starts SetList to rebuild or re-filter the list.
    /// </summary>
    public void OnTapButton(GameObject button)
    {
        // A click on the tab already open changes nothing; OnComposeStart nulls selectTapButton
        // before calling here so that its refresh gets past this check.
        if (this.selectTapButton == button)
        {
            return;
        }

        this.selectSurvivorCardData = null;
        this.equipButton.SetActive(false);
        this.composeEquipButton.SetActive(false);
        this.composeButton.SetActive(false);

        // Removes the highlight from the list item picked on the previous tab, so no highlight
        // carries across tabs.
        if (this.beforSurvivorsViewItemContainer != null)
        {
            this.beforSurvivorsViewItemContainer.NonSelectItem();
            this.beforSurvivorsViewItemContainer = null;
        }

        if (button == this.tapButton[0])
        {
            this.selectTapButton = this.tapButton[0];
            survivorsPanel[0].SetActive(true);
            survivorsPanel[1].SetActive(false);
            this.tapType = TapType.CURRENT;

            this.tapButton[0].transform.Find("Select").gameObject.SetActive(true);
            this.tapButton[0].transform.Find("NonSelect").gameObject.SetActive(false);

            this.tapButton[1].transform.Find("Select").gameObject.SetActive(false);
            this.tapButton[1].transform.Find("NonSelect").gameObject.SetActive(true);
            
            // Reloads each equip slot from the saved indexes, where -1 marks an empty position.
            // For example, saved values {4, -1, 7, -1, -1, -1} fill slots 0 and 2 and show the
            // placeholder in the other four.
            for (int i = 0; i < this.currentSurvivors.Length; i++)
            {
                if (Common.mainUserInfo.currentSurvivors[i] > -1)
                {
                    userCurrentSurvivorCardData[i] = GameDataBase.GetInstance().GetSurvivorCardData(Common.mainUserInfo.currentSurvivors[i]);
                }
                else
                {
                    userCurrentSurvivorCardData[i] = null;
                }

                this.SetCurrentSlot(i, userCurrentSurvivorCardData[i]);
            }

            // Ability totals are recomputed so the labels match the slots just drawn.
            this.SetAbility();
        }
        else if (button == this.tapButton[1])
        {
            // The compose tab always opens with empty input slots, so the stored containers are
            // forgotten here.
            this.equipComposeItemContainer[0] = null;
            this.equipComposeItemContainer[1] = null;

            this.selectTapButton = this.tapButton[1];
            survivorsPanel[0].SetActive(false);
            survivorsPanel[1].SetActive(true);
            this.tapType = TapType.COMPOSE;
            
            this.tapButton[0].transform.Find("Select").gameObject.SetActive(false);
            this.tapButton[0].transform.Find("NonSelect").gameObject.SetActive(true);

            this.tapButton[1].transform.Find("Select").gameObject.SetActive(true);
            this.tapButton[1].transform.Find("NonSelect").gameObject.SetActive(false);

            // Empties all three compose slots, including the result display at index 2.
            for (int i = 0; i < this.composeSurvivors.Length; i++)
            {
                SetComposeSlot(i ,null);
            }

            // Because "Current" was just hidden in every slot, this only moves the selection line
            // to slot 0 and removes nothing.
            this.OnClickComposeSlot(this.composeSurvivors[0]);
        }

        // StartCoroutine runs SetList up to its first wait straight away, so on a rebuild the new
        // items already exist when this line returns.
        StartCoroutine(this.SetList(this.isListReset));

        // After one rebuild, later tab switches only re-filter the existing items until something
        // sets isListReset again.
        if (this.isListReset)
        {
            this.isListReset = false;
        }
    }

    /// <summary>
    /// Draws one equip slot. A null card shows the "NonCurrent" placeholder. Otherwise it hides all
    /// three rarity backgrounds, then shows the pair matching rareType; a rarity other than the
    /// three leaves every background hidden. The icon sprite is chosen by the card's name, and
    /// three labels show its short, long and reward values.
    /// </summary>
    void SetCurrentSlot(int index, SurvivorCardData survivorCardData)
    {
        if (survivorCardData != null)
        {
            this.currentSurvivors[index].transform.Find("Current").gameObject.SetActive(true);
            this.currentSurvivors[index].transform.Find("NonCurrent").gameObject.SetActive(false);

            this.currentSurvivors[index].transform.Find("Current/NORMAL_BG").gameObject.SetActive(false);
            this.currentSurvivors[index].transform.Find("Current/GOLD_BG").gameObject.SetActive(false);
            this.currentSurvivors[index].transform.Find("Current/ULTRA_BG").gameObject.SetActive(false);
            
            this.currentSurvivors[index].transform.Find("Current/NORMAL_AbilityBG").gameObject.SetActive(false);
            this.currentSurvivors[index].transform.Find("Current/GOLD_AbilityBG").gameObject.SetActive(false);
            this.currentSurvivors[index].transform.Find("Current/ULTRA_AbilityBG").gameObject.SetActive(false);

            if (survivorCardData.rareType == SurvivorCardRareType.NORMAL)
            {
                this.currentSurvivors[index].transform.Find("Current/NORMAL_BG").gameObject.SetActive(true);
                this.currentSurvivors[index].transform.Find("Current/NORMAL_AbilityBG").gameObject.SetActive(true);
            }
            else if (survivorCardData.rareType == SurvivorCardRareType.GOLD)
            {
                this.currentSurvivors[index].transform.Find("Current/GOLD_BG").gameObject.SetActive(true);
                this.currentSurvivors[index].transform.Find("Current/GOLD_AbilityBG").gameObject.SetActive(true);
            }
            else if (survivorCardData.rareType == SurvivorCardRareType.ULTRA)
            {
                this.currentSurvivors[index].transform.Find("Current/ULTRA_BG").gameObject.SetActive(true);
                this.currentSurvivors[index].transform.Find("Current/ULTRA_AbilityBG").gameObject.SetActive(true);
            }

            this.currentSurvivors[index].transform.Find("Current/Icon").GetComponent<UISprite>().spriteName = survivorCardData.name;
            this.currentSurvivors[index].transform.Find("Current/ShortPer").GetComponent<UILabel>().text = survivorCardData.shortPer.ToString();
            this.currentSurvivors[index].transform.Find("Current/LongPer").GetComponent<UILabel>().text = survivorCardData.longPer.ToString();
            this.currentSurvivors[index].transform.Find("Current/RewardPer").GetComponent<UILabel>().text = survivorCardData.rewardPer.ToString();
        }
        else
        {
            this.currentSurvivors[index].transform.Find("Current").gameObject.SetActive(false);
            this.currentSurvivors[index].transform.Find("NonCurrent").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Draws one compose slot with the same layout as SetCurrentSlot. Only indexes 0 and 1 record
    /// the card in selectComposeSurvivorCardData; index 2 is display only, and a null card leaves
    /// the recorded data untouched.
    /// </summary>
    void SetComposeSlot(int index, SurvivorCardData survivorCardData)
    {
        if (survivorCardData != null)
        {
            if (index < 2)
            {
                this.selectComposeSurvivorCardData[index] = survivorCardData;
            }

            this.composeSurvivors[index].transform.Find("Current").gameObject.SetActive(true);
            this.composeSurvivors[index].transform.Find("NonCurrent").gameObject.SetActive(false);

            this.composeSurvivors[index].transform.Find("Current/NORMAL_BG").gameObject.SetActive(false);
            this.composeSurvivors[index].transform.Find("Current/GOLD_BG").gameObject.SetActive(false);
            this.composeSurvivors[index].transform.Find("Current/ULTRA_BG").gameObject.SetActive(false);
            
            this.composeSurvivors[index].transform.Find("Current/NORMAL_AbilityBG").gameObject.SetActive(false);
            this.composeSurvivors[index].transform.Find("Current/GOLD_AbilityBG").gameObject.SetActive(false);
            this.composeSurvivors[index].transform.Find("Current/ULTRA_AbilityBG").gameObject.SetActive(false);

            if (survivorCardData.rareType == SurvivorCardRareType.NORMAL)
            {
                this.composeSurvivors[index].transform.Find("Current/NORMAL_BG").gameObject.SetActive(true);
                this.composeSurvivors[index].transform.Find("Current/NORMAL_AbilityBG").gameObject.SetActive(true);
            }
            else if (survivorCardData.rareType == SurvivorCardRareType.GOLD)
            {
                this.composeSurvivors[index].transform.Find("Current/GOLD_BG").gameObject.SetActive(true);
                this.composeSurvivors[index].transform.Find("Current/GOLD_AbilityBG").gameObject.SetActive(true);
            }
            else if (survivorCardData.rareType == SurvivorCardRareType.ULTRA)
            {
                this.composeSurvivors[index].transform.Find("Current/ULTRA_BG").gameObject.SetActive(true);
                this.composeSurvivors[index].transform.Find("Current/ULTRA_AbilityBG").gameObject.SetActive(true);
            }

            this.composeSurvivors[index].transform.Find("Current/Icon").GetComponent<UISprite>().spriteName = survivorCardData.name;
            this.composeSurvivors[index].transform.Find("Current/ShortPer").GetComponent<UILabel>().text = survivorCardData.shortPer.ToString();
            this.composeSurvivors[index].transform.Find("Current/LongPer").GetComponent<UILabel>().text = survivorCardData.longPer.ToString();
            this.composeSurvivors[index].transform.Find("Current/RewardPer").GetComponent<UILabel>().text = survivorCardData.rewardPer.ToString();
        }
        else
        {
            this.composeSurvivors[index].transform.Find("Current").gameObject.SetActive(false);
            this.composeSurvivors[index].transform.Find("NonCurrent").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the card list. With isListReset true it destroys and recreates every item behind
    /// the loading panel. With false it only shows or hides existing items for the open tab. Either
    /// way it ends by showing the tutorial while that is uncleared.
    /// </summary>
    IEnumerator SetList(bool isListReset)
    {
        if (isListReset)
        {
            // Loading panel covers the list until the second reposition, half a second later.
            MainLobbyController._instance.loadingTopPanel.SetActive(true);
            // 삭제
            foreach (Transform itemObject in this.grid.transform)
            {
                // Destroy removes objects only at the end of the frame, so the old children are
                // still under the grid during this call; this is why the grid is repositioned
                // again after the wait below.
                Destroy(itemObject.gameObject);
            }
            survivorsViewItemContainers.Clear();

            // Equipped survivors are added first and named "0", a name OnRareSort never changes,
            // while unequipped items get a name taken from their rarity number.
            for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
            {
                if (Common.mainUserInfo.currentSurvivors[i] > -1)
                {
                    this.userCurrentSurvivorCardData[i] = GameDataBase.GetInstance().GetSurvivorCardData(Common.mainUserInfo.currentSurvivors[i]);
                    GameObject obj = Instantiate(Common.ResourceLoad("Prefabs/UI/SurvivorsViewItemContainer", FileType.prefab, true), this.grid.gameObject.transform) as GameObject;
                    obj.name = "0";
                    obj.GetComponent<SurvivorsViewItemContainer>().SetItem(this.userCurrentSurvivorCardData[i], this.OnClickItem);
                    survivorsViewItemContainers.Add(obj.GetComponent<SurvivorsViewItemContainer>());
                }
            }


            
            // Adds every other owned survivor. The loop index serves both as the card database key
            // and as the index into the owned counts, so those keys are expected to run from 0 to
            // Count-1.
            for (int i = 0; i < GameDataBase.GetInstance().survivorCardDatase.Count; i++)
            {
                SurvivorCardData survivorCardData = GameDataBase.GetInstance().GetSurvivorCardData(i);

                if (Common.mainUserInfo.survivors[i] > 0)
                {
                    // Skips cards already added as equipped. It reads six fixed positions, so
                    // currentSurvivors needs at least six entries.
                    if (survivorCardData.index == Common.mainUserInfo.currentSurvivors[0] ||
                        survivorCardData.index == Common.mainUserInfo.currentSurvivors[1] ||
                        survivorCardData.index == Common.mainUserInfo.currentSurvivors[2] ||
                        survivorCardData.index == Common.mainUserInfo.currentSurvivors[3] ||
                        survivorCardData.index == Common.mainUserInfo.currentSurvivors[4] ||
                        survivorCardData.index == Common.mainUserInfo.currentSurvivors[5])
                    {
                        continue;
                    }

                    GameObject obj = Instantiate(Common.ResourceLoad("Prefabs/UI/SurvivorsViewItemContainer", FileType.prefab, true), this.grid.gameObject.transform) as GameObject;
                    // The item name is the rarity number. While sortChange is 1, the names "3" and
                    // "1" are swapped and any other rarity keeps its number; for example, a card
                    // whose rarity number is 3 is named "1".
                    obj.name = ((int)survivorCardData.rareType).ToString();
                    if (sortChange > 0)
                    {
                        int val = (int)survivorCardData.rareType;
                        if (val.ToString() == "3")          obj.name = "1";
                        else if (((int)survivorCardData.rareType).ToString() == "1")     obj.name = "3";
                    }
                    obj.GetComponent<SurvivorsViewItemContainer>().SetItem(survivorCardData, this.OnClickItem);
                    survivorsViewItemContainers.Add(obj.GetComponent<SurvivorsViewItemContainer>());
                }
            }

            // On the compose tab, equipped survivors are hidden so they cannot be picked as
            // inputs.
            if (this.selectTapButton == this.tapButton[1])
            {
                int checkCount = 0;
                int max = 0;

                // max counts the filled equip positions, so the scan can stop once that many
                // matches are found.
                for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
                {
                    if (Common.mainUserInfo.currentSurvivors[i] > -1)
                    {
                        max ++;
                    }
                }

                // Equipped items were created first, so with three equipped survivors the first
                // three items match and the loop breaks after the third without visiting the rest.
                foreach (SurvivorsViewItemContainer itemContainer in survivorsViewItemContainers)
                {
                    for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
                    {
                        if (itemContainer.survivorCardData.index == Common.mainUserInfo.currentSurvivors[i])
                        {
                            checkCount++;
                            itemContainer.gameObject.SetActive(false);
                        }
                    }

                    if (checkCount >= max)
                    {
                        break;
                    }
                }
            }
            // 영웅 UI_Item 순서 정렬
            this.grid.repositionNow = true;
            this.scrollView.ResetPosition();
            // Repositioning happens twice: once now, and again after 0.5 seconds, when the
            // destroyed items are gone and the new ones have settled.
            yield return new WaitForSeconds(0.5f);
            this.grid.repositionNow = true;
            this.scrollView.ResetPosition();
            MainLobbyController._instance.loadingTopPanel.SetActive(false);
        }
        else
        {
            // Re-filter path: no items are created. Only the equipped ones are toggled, visible on
            // the equip tab and hidden on the compose tab.
            int checkCount = 0;
            int currentCount = 0;
            for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
            {
                if (Common.mainUserInfo.currentSurvivors[i] > -1)
                {
                    currentCount++;
                }
            }

            foreach (SurvivorsViewItemContainer itemContainer in survivorsViewItemContainers)
            {
                for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
                {
                    if (itemContainer.survivorCardData.index == Common.mainUserInfo.currentSurvivors[i])
                    {
                        checkCount ++;

                        if (this.tapType == TapType.COMPOSE)
                        {
                            itemContainer.gameObject.SetActive(false);
                        }
                        else if (this.tapType == TapType.CURRENT)
                        {
                            itemContainer.gameObject.SetActive(true);
                        }
                    }
                }

                // Stops once every equipped survivor has been matched; equipped items come first
                // in the list, so this usually ends early.
                if (checkCount >= currentCount)
                {
                    break;
                }
            }

            // Returning to the equip tab puts back any items that were hidden while sitting in
            // compose slots and forgets them.
            if (this.tapType == TapType.CURRENT)
            {
                if (this.equipComposeItemContainer[0] != null)
                {
                    this.equipComposeItemContainer[0].gameObject.SetActive(true);
                    this.equipComposeItemContainer[0] = null;
                }

                if (this.equipComposeItemContainer[1] != null)
                {
                    this.equipComposeItemContainer[1].gameObject.SetActive(true);
                    this.equipComposeItemContainer[1] = null;
                }
            }

            // 영웅 UI_Item 순서 정렬
            this.grid.repositionNow = true;
            this.scrollView.ResetPosition();

            // Scroll position is reset again after 0.3 seconds so it reflects items that were just
            // shown or hidden.
            yield return new WaitForSeconds(0.3f);

            this.scrollView.ResetPosition();
        }

        // SetList runs on every tab switch and every equip change, so the tutorial restarts at
        // popup 1 each time until OnNextTuto4 marks it cleared.
        if (!Common.mainUserInfo.isClearSurvivorTuto)
        {
            ShowTutorial();
        }
        
        
    }

    /// <summary>
    /// Marks the clicked equip slot with its selection line and clears the line on the others. A
    /// filled slot is unequipped at once: its saved position becomes -1 and is saved, the slot
    /// shows the placeholder, ability totals update and the list is rebuilt so the survivor returns
    /// as unequipped. An empty slot only gets the selection line.
    /// </summary>
    public void OnClickCurrentSlot(GameObject slot)
    {
        for (int i = 0; i < this.currentSurvivors.Length; i++)
        {
            if (this.currentSurvivors[i] == slot)
            {
                this.selectCurrentSlotNo = i;
                this.currentSurvivors[i].transform.Find("SelectLine").gameObject.SetActive(true);

                if (this.currentSurvivors[this.selectCurrentSlotNo].transform.Find("Current").gameObject.activeInHierarchy)
                {
                    Common.mainUserInfo.currentSurvivors[this.selectCurrentSlotNo] = -1;
                    Common.mainUserInfo.SaveData();
                    this.SetCurrentSlot(this.selectCurrentSlotNo, null);
                    this.SetAbility();

                    StartCoroutine(this.SetList(true));
                }
            }
            else
            {
                this.currentSurvivors[i].transform.Find("SelectLine").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles a click on a compose input slot. A filled slot is emptied, and the item hidden for
    /// it is shown in the list again and forgotten. The compose button is then re-evaluated, and
    /// the slot grid and list are repositioned. The result slot at index 2 is ignored entirely.
    /// </summary>
    public void OnClickComposeSlot(GameObject slot)
    {
        if (slot == this.composeSurvivors[2])
        {
            return;
        }

        for (int i = 0; i < this.composeSurvivors.Length; i++)
        {
            if (this.composeSurvivors[i] == slot && i < 2)
            {
                this.selectComposeSlotNo = i;
                this.composeSurvivors[i].transform.Find("SelectLine").gameObject.SetActive(true);

                // activeInHierarchy is false whenever the compose panel itself is inactive, so
                // this test sees a filled slot only while the compose tab is shown.
                if (this.composeSurvivors[this.selectComposeSlotNo].transform.Find("Current").gameObject.activeInHierarchy)
                {
                    this.equipComposeItemContainer[this.selectComposeSlotNo].gameObject.SetActive(true);
                    this.equipComposeItemContainer[this.selectComposeSlotNo] = null;
                    this.SetComposeSlot(this.selectComposeSlotNo, null);
                    this.composeEquipButton.SetActive(false);

                    // After a slot is emptied one container is always null here, so this branch
                    // always hides the compose button.
                    if (this.equipComposeItemContainer[0] != null && this.equipComposeItemContainer[1] != null)
                    {
                        this.composeButton.SetActive(true);
                    }
                    else
                    {
                        this.composeButton.SetActive(false);
                    }

                    this.composeSurvivorPanelGrid.enabled = true;
                    this.composeSurvivorPanelGrid.repositionNow = true;
                    this.composeSurvivorPanelGrid.Reposition();
                    StartCoroutine(this.ResetList());
                }
            }
            else
            {
                this.composeSurvivors[i].transform.Find("SelectLine").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Callback that each list item receives through SetItem. It swaps the highlight to the clicked
    /// item and remembers the card. On the equip tab it equips a survivor that is not yet equipped;
    /// on the compose tab it clears the result slot and puts the card into the first free input
    /// slot.
    /// </summary>
    public void OnClickItem(SurvivorCardData survivorCardData, SurvivorsViewItemContainer survivorsViewItemContainer)
    {
        if (this.beforSurvivorsViewItemContainer != null)
        {
            this.beforSurvivorsViewItemContainer.NonSelectItem();
        }

        this.beforSurvivorsViewItemContainer = survivorsViewItemContainer;
        this.selectSurvivorCardData = survivorCardData;

        // Clicking an already equipped survivor on the equip tab only highlights it; unequipping
        // happens through OnClickCurrentSlot.
        if (this.tapType == TapType.CURRENT)
        {
            bool isEquip = false;

            for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
            {
                if (Common.mainUserInfo.currentSurvivors[i] == this.selectSurvivorCardData.index)
                {
                    isEquip = true;
                    break;
                }
            }

            if (!isEquip)
            {
                // OnEquipButton calls back into OnClickItem at its end. On that second pass the
                // card is equipped, so this branch is skipped and the calls do not repeat.
                this.OnEquipButton();
            }
        }
        else
        {
            this.SetComposeSlot(2, null);
            this.OnComposeEquipButton();
            this.composeSurvivorPanelGrid.enabled = true;
            this.composeSurvivorPanelGrid.repositionNow = true;
            this.composeSurvivorPanelGrid.Reposition();
        }


        // Highlights items by reference equality of card data, so any item holding this same card
        // object is highlighted and every other item is cleared.
        foreach (SurvivorsViewItemContainer objTo in survivorsViewItemContainers)
        {
            if (objTo.survivorCardData == survivorCardData)
            {
                objTo.SelectItem();
            }
            else
            {
                objTo.NonSelectItem();
            }
        }
    }

    /// <summary>
    /// Asks GameManager to recompute totals over the equipped survivors, then shows each as a whole
    /// percent. The int cast drops the fraction, so 12.7 reads "12 %".
    /// </summary>
    public void SetAbility()
    {
        GameManager.Instance.SetTotalUserCurrentSurvivorsData();
        this.abilityShooterLabel.text = ((int)GameManager.Instance.totalSurvivorsShortPer).ToString() + " %";
        this.abilityMeleeLabel.text = ((int)GameManager.Instance.totalSurvivorsLongPer).ToString() + " %";
        this.abilityBoostLabel.text = ((int)GameManager.Instance.totalSurvivorsRewardPer).ToString() + " %";
    }

    /// <summary>
    /// Equips the selected card into the first empty position. It does nothing when no card is
    /// selected, the card is not owned, or all positions are full. For example, saved values {4,
    /// -1, 7, -1, -1, -1} put the card at position 1. The new index is saved, and then the slot,
    /// totals and list are refreshed.
    /// </summary>
    public void OnEquipButton()
    {
        if (this.selectSurvivorCardData == null)
        {
            return;
        }

        // Owned count must be above zero; a count of zero or less stops here.
        if (Common.mainUserInfo.survivors[this.selectSurvivorCardData.index] == 0 || Common.mainUserInfo.survivors[this.selectSurvivorCardData.index] <= 0)
        {
            return;
        }

        this.selectCurrentSlotNo = -1;

        for (int i = 0; i < Common.mainUserInfo.currentSurvivors.Length; i++)
        {
            // Any negative value counts as an empty position, not only -1.
            if (Common.mainUserInfo.currentSurvivors[i] < 0)
            {
                this.selectCurrentSlotNo = i;
                break;
            }
        }

        if (this.selectCurrentSlotNo < 0)
        {
            return;
        }

        Common.mainUserInfo.currentSurvivors[this.selectCurrentSlotNo] = this.selectSurvivorCardData.index;
        Common.mainUserInfo.SaveData();
        this.SetCurrentSlot(this.selectCurrentSlotNo, this.selectSurvivorCardData);
        this.SetAbility();

        this.equipButton.gameObject.SetActive(false);

        // The rebuild runs up to its first wait before the next line, so OnClickItem then
        // highlights any newly created item holding this card object.
        StartCoroutine(this.SetList(true));
        this.OnClickItem(this.selectSurvivorCardData, this.beforSurvivorsViewItemContainer);
    }

    /// <summary>
    /// Puts the selected card into the first empty compose input slot, hides its list item and
    /// records that item. The compose button appears once both inputs are filled, and the slot grid
    /// and list are repositioned. It does nothing without a selected owned card or when both inputs
    /// are full.
    /// </summary>
    public void OnComposeEquipButton()
    {
        if (this.selectSurvivorCardData == null)
        {
            return;
        }

        if (Common.mainUserInfo.survivors[this.selectSurvivorCardData.index] == 0 || Common.mainUserInfo.survivors[this.selectSurvivorCardData.index] <= 0)
        {
            return;
        }

        this.selectComposeSlotNo = -1;

        // Only slots 0 and 1 are searched, so the result slot is never filled from here; emptiness
        // is read from whether the slot's "Current" child is active.
        for (int i = 0; i < 2; i++)
        {
            if (!this.composeSurvivors[i].transform.Find("Current").gameObject.activeInHierarchy)
            {
                this.selectComposeSlotNo = i;
                break;
            }
        }

        if (this.selectComposeSlotNo < 0)
        {
            return;
        }

        this.SetComposeSlot(this.selectComposeSlotNo, this.selectSurvivorCardData);
        


        // Shows again any item still recorded for this slot before it is replaced, so no item
        // stays hidden without a slot.
        if (this.equipComposeItemContainer[this.selectComposeSlotNo] != null)
        {
            this.equipComposeItemContainer[this.selectComposeSlotNo].gameObject.SetActive(true);
        }

        // beforSurvivorsViewItemContainer was set to the clicked item in OnClickItem just before
        // this call, so that item is the one hidden from the list.
        this.equipComposeItemContainer[this.selectComposeSlotNo] = this.beforSurvivorsViewItemContainer;
        this.equipComposeItemContainer[this.selectComposeSlotNo].gameObject.SetActive(false);

        this.composeEquipButton.SetActive(false);

        if (this.equipComposeItemContainer[0] != null && this.equipComposeItemContainer[1] != null)
        {
            this.composeButton.SetActive(true);
        }
        else
        {
            this.composeButton.SetActive(false);
        }




        this.composeSurvivorPanelGrid.enabled = true;
        this.composeSurvivorPanelGrid.repositionNow = true;
        this.composeSurvivorPanelGrid.Reposition();
        StartCoroutine(this.ResetList());
    }

    /// <summary>
    /// Starts a compose only when both input slots hold a survivor. If the price exceeds the
    /// player's gold, it offers to open the charge screen instead; otherwise it asks for
    /// confirmation. A price equal to the gold is enough, so 5000 gold pays a price of 5000. The
    /// strings "OnCharge" and "BuyCompose" match methods below that nothing else here calls, so
    /// renaming either method means changing its string too.
    /// </summary>
    public void OnComposeButton()
    {
        if (this.equipComposeItemContainer[0] == null || this.equipComposeItemContainer[1] == null)
        {
            return;
        }

        if (GameDataBase.GetInstance().survivorComposePrice > Common.mainUserInfo.gold)
        {
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_NotEnoughGoldDesc"), PopupType.MB_OKCancle, gameObject, "OnCharge", string.Empty, string.Empty, false, string.Empty);
            return;
        }

        PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_BuySurvivorComposeDesc"), PopupType.MB_OKCancle, gameObject, "BuyCompose", string.Empty, string.Empty, false, string.Empty);
    }
    
    /// <summary>
    /// Repositions the list grid and resets the scroll, then resets the scroll once more 0.3
    /// seconds later so it matches the items just hidden or shown.
    /// </summary>
    private IEnumerator ResetList()
    {
        this.grid.repositionNow = true;
        this.scrollView.ResetPosition();

        yield return new WaitForSeconds(0.3f);

        this.scrollView.ResetPosition();
    }

    /// <summary>
    /// Hides the whole survivor screen; the next Init shows it again.
    /// </summary>
    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Confirm callback of the not-enough-gold dialog; opens the lobby's charge screen through its
    /// second charge button.
    /// </summary>
    public void OnCharge()
    {
        MainLobbyController._instance.OnChargeButton(MainLobbyController._instance.chargeButton[1]);
    }

    /// <summary>
    /// Confirm callback of the compose dialog; the compose runs as a coroutine so its waits can
    /// pace the animation.
    /// </summary>
    void BuyCompose()
    {
        StartCoroutine(OnComposeStart());
    }

    /// <summary>
    /// Performs the compose and plays its result animation. It fills the two "Ready" displays from
    /// the stored inputs and chooses a rate table from the pair of rarities. It then rolls a result
    /// rarity and picks a random card of that rarity that the player does not own. On success both
    /// inputs are consumed, gold is charged and the new card is granted; if the roll selects no
    /// rarity, the inputs and gold are consumed with no reward. The panel's close button stays
    /// hidden until the sequence ends.
    /// </summary>
    IEnumerator OnComposeStart()

    {
        MainLobbyController._instance.loadingTopPanel.SetActive(true);


        this.composeDisplayPanel.transform.Find("Button").gameObject.SetActive(false);

        
        // Draws the two input cards, Ready_1 and Ready_2, in the same way SetComposeSlot draws a
        // slot.
        for (int i = 0; i < 2; i++)
        {
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/NORMAL_BG").gameObject.SetActive(false);
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/GOLD_BG").gameObject.SetActive(false);
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/ULTRA_BG").gameObject.SetActive(false);
            
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/NORMAL_AbilityBG").gameObject.SetActive(false);
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/GOLD_AbilityBG").gameObject.SetActive(false);
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/ULTRA_AbilityBG").gameObject.SetActive(false);

            if (this.selectComposeSurvivorCardData[i].rareType == SurvivorCardRareType.NORMAL)
            {
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/NORMAL_BG").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/NORMAL_AbilityBG").gameObject.SetActive(true);
            }
            else if (this.selectComposeSurvivorCardData[i].rareType == SurvivorCardRareType.GOLD)
            {
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/GOLD_BG").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/GOLD_AbilityBG").gameObject.SetActive(true);
            }
            else if (this.selectComposeSurvivorCardData[i].rareType == SurvivorCardRareType.ULTRA)
            {
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/ULTRA_BG").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/ULTRA_AbilityBG").gameObject.SetActive(true);
            }

            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/Icon").GetComponent<UISprite>().spriteName = this.selectComposeSurvivorCardData[i].name;
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/ShortPer").GetComponent<UILabel>().text = this.selectComposeSurvivorCardData[i].shortPer.ToString();
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/LongPer").GetComponent<UILabel>().text = this.selectComposeSurvivorCardData[i].longPer.ToString();
            this.composeDisplayPanel.transform.Find("Survivor/Ready_" + (i + 1).ToString() + "/RewardPer").GetComponent<UILabel>().text = this.selectComposeSurvivorCardData[i].rewardPer.ToString();
        }

        // 합성 확률을 체크하기 위한 Type값
        SurvivorComposeDataType composeDataType = SurvivorComposeDataType.Size;
        // 합성창에서 선택한 생존자 카드 타입에 따라 Type 값 바꿔줌
        if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.NORMAL && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.NORMAL)
        {
            composeDataType = SurvivorComposeDataType.Normal_Normal;
        }
        else if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.NORMAL && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.GOLD
                    || this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.GOLD && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.NORMAL)
        {
            // The order of the two inputs does not matter: Normal plus Gold and Gold plus Normal
            // both select Normal_Gold. Likewise, every mixed pair maps to one type whichever slot
            // holds which rarity.
            composeDataType = SurvivorComposeDataType.Normal_Gold;
        }
        else if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.NORMAL && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.ULTRA
                    || this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.ULTRA && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.NORMAL)
        {
            composeDataType = SurvivorComposeDataType.Normal_Ultra;
        }
        else if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.GOLD && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.GOLD)
        {
            composeDataType = SurvivorComposeDataType.Gold_Gold;
        }
        else if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.GOLD && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.ULTRA
                    || this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.ULTRA && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.GOLD)
        {
            composeDataType = SurvivorComposeDataType.Gold_Ultra;
        }
        else if(this.selectComposeSurvivorCardData[0].rareType == SurvivorCardRareType.ULTRA && this.selectComposeSurvivorCardData[1].rareType == SurvivorCardRareType.ULTRA)
        {
            composeDataType = SurvivorComposeDataType.Ultra_Ultra;
        }
        
        
        // Size remains only when an input rarity is outside the three handled; then nothing is
        // consumed or charged, and only the loading panel is hidden.
        if (composeDataType != SurvivorComposeDataType.Size)
        {
            SurvivorCardRareType selectRareType = SurvivorCardRareType.Size;
            // Integer Random.Range excludes its upper bound, so the roll runs from 1 to 99.
            int randRareType = UnityEngine.Random.Range(1, 100);
            SurvivorComposeData survivorComposeData = GameDataBase.GetInstance().GetSurvivorComposeData(composeDataType);
            
            yield return new WaitForSeconds(0.5f);
            
            // Rates are tested ULTRA first, then GOLD, then NORMAL, so they act as rising
            // thresholds. With ultraPer 5, goldPer 30 and normalPer 90, a roll of 3 gives ULTRA,
            // 20 gives GOLD and 60 gives NORMAL. A roll of 95 selects nothing and leads to the
            // fail branch.
            if (survivorComposeData.ultraPer >= randRareType)
            {
                selectRareType = SurvivorCardRareType.ULTRA;
            }
            else if (survivorComposeData.goldPer >= randRareType)
            {
                selectRareType = SurvivorCardRareType.GOLD;
            }
            else if (survivorComposeData.normalPer >= randRareType)
            {
                selectRareType = SurvivorCardRareType.NORMAL;
            }
            
            
            if (selectRareType != SurvivorCardRareType.Size)
            {
                int checkCnt = 0;
                int randResultIndex = 0;

                // Candidates are cards of the chosen rarity whose owned count is zero or less, so
                // the result is always new to the player. Reading the dictionary by loop index
                // expects its keys to be exactly 0 to Count-1; a missing key throws
                // KeyNotFoundException.
                Dictionary<int, SurvivorCardData> survivorCardDatase = new Dictionary<int, SurvivorCardData>();
                survivorCardDatase = GameDataBase.GetInstance().survivorCardDatase;
                List<SurvivorCardData> selectSurvivorComposeCardDatase = new List<SurvivorCardData>();
                
                for (int i = 0; i < survivorCardDatase.Count; i ++)
                {
                    if (survivorCardDatase[i].rareType == selectRareType
                        && Common.mainUserInfo.survivors[survivorCardDatase[i].index] <= 0)
                        selectSurvivorComposeCardDatase.Add(survivorCardDatase[i]);
                    
                    checkCnt ++;
                }

                while (true)
                {
                    if(survivorCardDatase.Count <= checkCnt)
                        break;
                    
                    yield return null;
                }

                // If every card of the chosen rarity is already owned, a message is shown and
                // nothing is consumed or charged.
                if (selectSurvivorComposeCardDatase.Count > 0)
                {
                    randResultIndex = UnityEngine.Random.Range(0, selectSurvivorComposeCardDatase.Count);
                    SurvivorCardData resultCardData = selectSurvivorComposeCardDatase[randResultIndex];
                    
                    // The inputs needed a count above zero to be placed and the result needed zero
                    // or less, so the result is never an input, and zeroing the inputs after the
                    // grant cannot erase it. Each input's count is set to zero rather than lowered
                    // by one. Gold is taken by passing the negative price.
                    Common.mainUserInfo.BuyItem(ItemType.Survivor, resultCardData.index, 1);
                    Common.mainUserInfo.survivors[this.selectComposeSurvivorCardData[0].index] = 0;
                    Common.mainUserInfo.survivors[this.selectComposeSurvivorCardData[1].index] = 0;
                    Common.mainUserInfo.SetUserGold(GameDataBase.GetInstance().survivorComposePrice * -1, "SurvivorCompose");
                    MainLobbyController._instance.UpdateUserInfo();
                    // Clearing selectTapButton gets past OnTapButton's same-tab check, and
                    // isListReset forces a full rebuild, so the list and slots reflect the changed
                    // ownership behind the result panel.
                    this.selectTapButton = null;
                    isListReset = true;
                    this.OnTapButton(this.tapButton[1]);


                    this.composeDisplayPanel.transform.Find("Survivor/Success/NORMAL_BG").gameObject.SetActive(false);
                    this.composeDisplayPanel.transform.Find("Survivor/Success/GOLD_BG").gameObject.SetActive(false);
                    this.composeDisplayPanel.transform.Find("Survivor/Success/ULTRA_BG").gameObject.SetActive(false);
                    
                    this.composeDisplayPanel.transform.Find("Survivor/Success/NORMAL_AbilityBG").gameObject.SetActive(false);
                    this.composeDisplayPanel.transform.Find("Survivor/Success/GOLD_AbilityBG").gameObject.SetActive(false);
                    this.composeDisplayPanel.transform.Find("Survivor/Success/ULTRA_AbilityBG").gameObject.SetActive(false);
                    
                    if (resultCardData.rareType == SurvivorCardRareType.NORMAL)
                    {
                        // The Ray image gets a different tint for each result rarity, along with
                        // that rarity's backgrounds.
                        this.composeDisplayPanel.transform.Find("Survivor/Success/Ray").GetComponent<UITexture>().color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(131, 131,131, 255);
                        
                        this.composeDisplayPanel.transform.Find("Survivor/Success/NORMAL_BG").gameObject.SetActive(true);
                        this.composeDisplayPanel.transform.Find("Survivor/Success/NORMAL_AbilityBG").gameObject.SetActive(true);
                    }
                    else if (resultCardData.rareType == SurvivorCardRareType.GOLD)
                    {
                        this.composeDisplayPanel.transform.Find("Survivor/Success/Ray").GetComponent<UITexture>().color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(19, 255,0, 255);
                        this.composeDisplayPanel.transform.Find("Survivor/Success/GOLD_BG").gameObject.SetActive(true);
                        this.composeDisplayPanel.transform.Find("Survivor/Success/GOLD_AbilityBG").gameObject.SetActive(true);
                    }
                    else if (resultCardData.rareType == SurvivorCardRareType.ULTRA)
                    {
                        this.composeDisplayPanel.transform.Find("Survivor/Success/Ray").GetComponent<UITexture>().color = Assets.Scripts.Util.FMUtil.ColorPercentFromBinary(255, 0, 216, 255);
                        this.composeDisplayPanel.transform.Find("Survivor/Success/ULTRA_BG").gameObject.SetActive(true);
                        this.composeDisplayPanel.transform.Find("Survivor/Success/ULTRA_AbilityBG").gameObject.SetActive(true);
                    }

                    this.composeDisplayPanel.transform.Find("Survivor/Success/Icon").GetComponent<UISprite>().spriteName = resultCardData.name;
                    this.composeDisplayPanel.transform.Find("Survivor/Success/ShortPer").GetComponent<UILabel>().text = resultCardData.shortPer.ToString();
                    this.composeDisplayPanel.transform.Find("Survivor/Success/LongPer").GetComponent<UILabel>().text = resultCardData.longPer.ToString();
                    this.composeDisplayPanel.transform.Find("Survivor/Success/RewardPer").GetComponent<UILabel>().text = resultCardData.rewardPer.ToString();

                    yield return new WaitForSeconds(0.5f);
                    MainLobbyController._instance.loadingTopPanel.SetActive(false);


                    // Timing after the panel appears: the ready effects start at 0.5 seconds and
                    // the light at 1.0 seconds. The result card shows at 1.7 seconds, and the
                    // close button returns at 2.7 seconds.
                    UIHelper.ResetForwardTweener(this.composeDisplayPanel, true);
                    this.composeDisplayPanel.SetActive(true);
                    SoundManager.Instance.PlaySFX("std_survivor_compose", 0, false, false);

                    yield return new WaitForSeconds(0.5f);
                    
                    this.composeDisplayPanel.transform.Find("Survivor/ReadyRay").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_1").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_2").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_3").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_4").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_1").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_2").gameObject.SetActive(true);
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_3").gameObject.SetActive(true);  
                    this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_4").gameObject.SetActive(true);
                    
                    yield return new WaitForSeconds(0.5f);
                    
                    this.composeDisplayPanel.transform.Find("Survivor/LightSprite").gameObject.SetActive(true);
                    
                    yield return new WaitForSeconds(0.7f);
                    
                    this.composeDisplayPanel.transform.Find("Survivor/Success").gameObject.SetActive(true);
                    // The result is also drawn in compose slot 2, which only displays it and does
                    // not record it as an input.
                    SetComposeSlot(2, resultCardData);
                    
                    yield return new WaitForSeconds(1.0f);
                }
                else
                {
                    MainLobbyController._instance.loadingTopPanel.SetActive(false);
                    PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_FailSurvivorCompose"), PopupType.MB_OK, this.gameObject, string.Empty, string.Empty, string.Empty, false, string.Empty);
                }
            }
            else           
            {
                // Failed roll: both inputs are still set to zero and the price is still charged,
                // with no card granted, before the same refresh as on success.
                Common.mainUserInfo.survivors[this.selectComposeSurvivorCardData[0].index] = 0;
                Common.mainUserInfo.survivors[this.selectComposeSurvivorCardData[1].index] = 0;
                Common.mainUserInfo.SetUserGold(GameDataBase.GetInstance().survivorComposePrice * -1, "SurvivorCompose");
                MainLobbyController._instance.UpdateUserInfo();
                this.selectTapButton = null;
                isListReset = true;
                this.OnTapButton(this.tapButton[1]);

                yield return new WaitForSeconds(0.5f);
                MainLobbyController._instance.loadingTopPanel.SetActive(false);

                // Fail timing after the panel appears: the ready effects start at 1.0 seconds and
                // the light at 1.8 seconds. At 2.7 seconds the effects play backward and "Fail"
                // shows, and the close button returns at 3.7 seconds.
                UIHelper.ResetForwardTweener(this.composeDisplayPanel, true);
                this.composeDisplayPanel.SetActive(true);
                SoundManager.Instance.PlaySFX("std_survivor_compose", 0, false, false);
                
                yield return new WaitForSeconds(1.0f);
                
                this.composeDisplayPanel.transform.Find("Survivor/ReadyRay").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_1").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_2").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_3").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_4").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_1").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_2").gameObject.SetActive(true);
                this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_3").gameObject.SetActive(true);  
                this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_4").gameObject.SetActive(true);
                
                yield return new WaitForSeconds(0.8f);
                
                this.composeDisplayPanel.transform.Find("Survivor/LightSprite").gameObject.SetActive(true);
                
                yield return new WaitForSeconds(0.9f);
                
                // Reverse tweens play each ready effect backward before the Fail image is shown.
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/ReadyRay").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_1").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_2").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_3").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_4").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_1").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_2").gameObject, true);
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_3").gameObject, true);  
                UIHelper.ResetReverseTweener(this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_4").gameObject, true);
                
                this.composeDisplayPanel.transform.Find("Survivor/Fail").gameObject.SetActive(true);
                
                yield return new WaitForSeconds(1.0f);
            }
        }
        else
        {
            // No matching pair type, so only the loading panel is released; the result panel was
            // never shown.
            MainLobbyController._instance.loadingTopPanel.SetActive(false);
        }

        // Restored on every path so the panel can be closed, including the paths where the panel
        // was never shown.
        this.composeDisplayPanel.transform.Find("Button").gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every part that OnComposeStart switches on, so the next compose starts with all
    /// effects hidden. It then resets the panel's tween and hides the panel.
    /// </summary>
    public void OnCloseComposeDisplayPanel()
    {
        this.composeDisplayPanel.transform.Find("Survivor/Success").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Fail").gameObject.SetActive(false);

        this.composeDisplayPanel.transform.Find("Survivor/ReadyRay").gameObject.SetActive(false);
        
        this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_1").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_2").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_3").gameObject.SetActive(false);  
        this.composeDisplayPanel.transform.Find("Survivor/Ready_1/ComposeBG_4").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_1").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_2").gameObject.SetActive(false);
        this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_3").gameObject.SetActive(false);  
        this.composeDisplayPanel.transform.Find("Survivor/Ready_2/ComposeBG_4").gameObject.SetActive(false);
        
        this.composeDisplayPanel.transform.Find("Survivor/LightSprite").gameObject.SetActive(false);
     

        UIHelper.ResetForwardTweener(this.composeDisplayPanel, true);
        this.composeDisplayPanel.SetActive(false);
    }

    /// <summary>
    /// Resets the popup's tween before showing it, so it animates in from the start each time.
    /// </summary>
    public void OnClickAbilityInfoButton()
    {
        UIHelper.ResetForwardTweener(abilityInfoObject, true);
        this.abilityInfoObject.SetActive(true);
    }

    public void OnClickCloseAbilityInfo()
    {
        abilityInfoObject.SetActive(false);
    }
    /// <summary>
    /// Swaps the item names "1" and "3" on every unequipped item, flips sortChange and re-lays the
    /// grid. Equipped items, named "0", and any other name stay unchanged.
    /// </summary>
    public void OnRareSort()
    {
        for (int i = 0; i < survivorsViewItemContainers.Count; i++)
        {
            if (survivorsViewItemContainers[i].name != "0")
            {
                // Both branches perform the same swap, so each press exchanges the two names
                // whichever direction is active, and two presses restore the original names.
                if (sortChange > 0)
                {
                    if (survivorsViewItemContainers[i].name == "1")         survivorsViewItemContainers[i].name = "3";
                    else if (survivorsViewItemContainers[i].name == "3")    survivorsViewItemContainers[i].name = "1";
                }
                else
                {
                    if (survivorsViewItemContainers[i].name == "3")         survivorsViewItemContainers[i].name = "1";
                    else if (survivorsViewItemContainers[i].name == "1")    survivorsViewItemContainers[i].name = "3";
                }
            }
        }

        
        
        
        
        
        
        
        // Flips the direction flag between 0 and 1 and turns the arrow to match; new items created
        // by SetList follow this flag.
        if (sortChange > 0)
        {
            sortChange = 0;
            sortSprite.transform.localRotation = new Quaternion(0, 0, 100, 1); 
        }
        else
        {
            sortChange = 1;
            sortSprite.transform.localRotation = new Quaternion(0, 0, 0, 1);
        }
        
        // Reposition applies the new layout immediately instead of waiting for the grid's next
        // update, and the scroll is then reset to the start.
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
    }
    #endregion
    
    // 튜토리얼 UI_Item(ShowTutorial, OnNextTuto)
    
    
    
    
    
    // Show Tutorial UI_Item
    public void ShowTutorial()
    {
        // Restarts the tutorial object's tween so it animates in again on each call.
        Assets.Scripts.Util.FMUtil.ResetTweener(tutorialObject);

        // SetList calls this only while the tutorial is uncleared, so from there the cancel
        // buttons on the first three popups are always hidden and the steps must be completed.
        if (!Common.mainUserInfo.isClearSurvivorTuto)
        {
            this.tutoPopup1.transform.Find("Grid/CancelButton").gameObject.SetActive(false);
            this.tutoPopup2.transform.Find("Grid/CancelButton").gameObject.SetActive(false);
            this.tutoPopup3.transform.Find("Grid/CancelButton").gameObject.SetActive(false);
        }
        else
        {
            this.tutoPopup1.transform.Find("Grid/CancelButton").gameObject.SetActive(true);
            this.tutoPopup2.transform.Find("Grid/CancelButton").gameObject.SetActive(true);
            this.tutoPopup3.transform.Find("Grid/CancelButton").gameObject.SetActive(true);
        }
        
        // Each popup's button grid is repositioned so the remaining buttons close the gap left by
        // a hidden cancel button.
        tutoPopup1.transform.Find("Grid").GetComponent<UIGrid>().repositionNow = true;
        tutoPopup1.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        
        tutoPopup2.transform.Find("Grid").GetComponent<UIGrid>().repositionNow = true;
        tutoPopup2.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        
        tutoPopup3.transform.Find("Grid").GetComponent<UIGrid>().repositionNow = true;
        tutoPopup3.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
        
        tutorialObject.SetActive(true);
        
        // The sequence always restarts at popup 1 with the other three hidden.
        tutoPopup1.SetActive(true);
        tutoPopup2.SetActive(false);
        tutoPopup3.SetActive(false);
        tutoPopup4.SetActive(false);
    }
    
    /// <summary>
    /// Advances from step 1 to step 2. Each OnNextTuto handler shows only the next popup, so the
    /// order 1, 2, 3, 4 depends on which handler each popup calls.
    /// </summary>
    public void OnNextTuto1()
    {
        tutoPopup1.SetActive(false);
        tutoPopup2.SetActive(true);
        tutoPopup3.SetActive(false);
        tutoPopup4.SetActive(false);
    }
    
    /// <summary>
    /// Advances from step 2 to step 3, hiding every other popup.
    /// </summary>
    public void OnNextTuto2()
    {
        tutoPopup1.SetActive(false);
        tutoPopup2.SetActive(false);
        tutoPopup3.SetActive(true);
        tutoPopup4.SetActive(false);
    }

    /// <summary>
    /// Advances to the final step, popup 4.
    /// </summary>
    public void OnNextTuto3()
    {
        tutoPopup1.SetActive(false);
        tutoPopup2.SetActive(false);
        tutoPopup3.SetActive(false);
        tutoPopup4.SetActive(true);
    }

    /// <summary>
    /// Closes the tutorial and hides every popup. The cleared flag is set and saved only on the
    /// first completion, so later SetList runs no longer show the tutorial.
    /// </summary>
    public void OnNextTuto4()
    {
        tutorialObject.SetActive(false);
        tutoPopup1.SetActive(false);
        tutoPopup2.SetActive(false);
        tutoPopup3.SetActive(false);
        tutoPopup4.SetActive(false);

        if (!Common.mainUserInfo.isClearSurvivorTuto)
        {
            Common.mainUserInfo.isClearSurvivorTuto = true;
            Common.mainUserInfo.SaveData();
        }
        
        
        
    }
}
