/*
 * Plain holder for one store item's id, title, currency and price.
 */
using UnityEngine;

public class ItemDetailData {

	public string itemId = string.Empty;
	public string itemTitle = string.Empty;
	public string itemCurrency = string.Empty;
	public double itemPrice = 0;
}
