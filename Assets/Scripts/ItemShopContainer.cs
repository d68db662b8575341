/*
 * OnBuyItem checks a tapped etc-shop row against the player's gold and dia, then either offers a
 * charge or asks for confirmation. The confirm popup sends BuyItem back to this object, which
 * reads the row kept in buyEtcShopData. A gacha buy draws a card and shows it on the gacha panel,
 * while TNT and HP buys report completion. Both kinds of buy then refresh the lobby's user info.
 */
using UnityEngine;

/// <summary>
/// The Store menu's item shop: survivor gacha, TNT and HP, sold for gold or dia by their etc-shop
/// row.
/// </summary>
public class ItemShopContainer : MonoBehaviour
{
    public GameObject gachaDisplayPanel;
    public UILabel gachaCardNameLabel;
    public UISprite gachaCardSprite;

    private EtcShopData buyEtcShopData;

    public void Init()
    {
        gameObject.SetActive(true);
        gachaDisplayPanel.SetActive(false);
    }

    /// <summary>
    /// A buy tap, naming the etc-shop row.
    /// </summary>
    public void OnBuyItem(int etcShopIndex)
    {
        EtcShopData etcShopData = GameDataBase.GetInstance().GetEtcShopData(etcShopIndex);
        // An HP row whose buyCurrentHPIndex entry, indexed by the same row number, is 1 ignores
        // the tap without any popup.
        if (etcShopData.type == EtcShopItemType.HP && Common.mainUserInfo.buyCurrentHPIndex[etcShopIndex] == 1)
            return;
        // A price of 0 in gold or dia means that currency is not charged. Gold is checked first,
        // so a row short on both shows only the gold dialog, whose OK sends OnChargeGold here.
        if (etcShopData.gold > 0 && etcShopData.gold > Common.mainUserInfo.gold)
        {
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("UI_NotEnoughGoldDesc"), PopupType.MB_OKCancle, gameObject, "OnChargeGold");
            return;
        }
        if (etcShopData.dia > 0 && etcShopData.dia > Common.mainUserInfo.cash)
        {
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
                StringDatabase.GetString("UI_NotEnoughCashDesc"), PopupType.MB_OKCancle, gameObject, "OnChargeDia");
            return;
        }
        // The row is kept for BuyItem, which gets no argument from the popup. The message names
        // the item by its type's enum name, so a TNT row reads the string UI_Item_TNT.
        buyEtcShopData = etcShopData;
        PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"),
            string.Format(StringDatabase.GetString("UI_BuyItemDesc"), StringDatabase.GetString("UI_Item_" + etcShopData.type)),
            PopupType.MB_OKCancle, gameObject, "BuyItem");
    }

    public void OnChargeGold()
    {
        MainLobbyController._instance.OnChargeButton(MainLobbyController._instance.chargeButton[(int)ShopData.ChargeType._Gold]);
    }

    public void OnChargeDia()
    {
        MainLobbyController._instance.OnChargeButton(MainLobbyController._instance.chargeButton[(int)ShopData.ChargeType._Dia]);
    }

    public void BuyItem()
    {
        EtcShopData etcShopData = buyEtcShopData;
        if (etcShopData.type == EtcShopItemType.SurvivorGacha)
        {
            SurvivorCardData card = DrawSurvivorCard();
            Common.mainUserInfo.BuyItem(ItemType.SurvivorGacha, etcShopData.index, card.index);
            gachaCardNameLabel.text = StringDatabase.GetStringOrOrgString(card.name);
            gachaCardSprite.spriteName = card.rareType.ToString();
            gachaDisplayPanel.SetActive(true);
        }
        else
        {
            // Any type other than gacha or TNT is bought as HP, passing the row's count.
            Common.mainUserInfo.BuyItem(etcShopData.type == EtcShopItemType.TNT ? ItemType.TNT : ItemType.HP, etcShopData.index, etcShopData.count);
            PopupDialogController.Create(StringDatabase.GetString("UI_DialogTitleMessage"), StringDatabase.GetString("UI_BuyItemCompleteDesc"), PopupType.MB_OK);
        }
        MainLobbyController._instance.UpdateUserInfo();
    }

    /// <summary>
    /// A rarity by the gacha rates over a 1-100 roll, then a card of that rarity.
    /// </summary>
    private SurvivorCardData DrawSurvivorCard()
    {
        // Random.Range with ints excludes its maximum, so the roll runs from 1 to 100. A rarity
        // other than ULTRA or GOLD falls through to the normal cards. Every card of the drawn
        // rarity is equally likely, so that list must not be empty.
        SurvivorGachaData gachaData = GameDataBase.GetInstance().GetSurvivorGachaDataPer(Random.Range(1, 101));
        if (gachaData.rareType == SurvivorCardRareType.ULTRA)
            return GameDataBase.GetInstance().survivorCardDatase_Ultra[Random.Range(0, GameDataBase.GetInstance().survivorCardDatase_Ultra.Count)];
        if (gachaData.rareType == SurvivorCardRareType.GOLD)
            return GameDataBase.GetInstance().survivorCardDatase_Gold[Random.Range(0, GameDataBase.GetInstance().survivorCardDatase_Gold.Count)];
        return GameDataBase.GetInstance().survivorCardDatase_Normal[Random.Range(0, GameDataBase.GetInstance().survivorCardDatase_Normal.Count)];
    }

    public void OnCloseGachaDisplayPanel()
    {
        gachaDisplayPanel.SetActive(false);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
