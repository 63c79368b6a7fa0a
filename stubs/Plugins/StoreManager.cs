// Stand-in for the in-app billing plug-in (the store is not rebuilt). It answers unpaid: no product
// price and every purchase fails, unless a test's own call sets a price or lets purchases succeed.
using UnityEngine;

public class StoreManager : MonoBehaviour
{
	public delegate void StoreCallback(string args);

	/// <summary>The one product sold: the premium pack.</summary>
	public static string productIdentifier = "premium_pack";

	static StoreManager instance;

	/// <summary>No scene object carries the store, so the first use makes one.</summary>
	public static StoreManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject("StoreManager").AddComponent<StoreManager>();
			}
			return instance;
		}
	}

	/// <summary>Set once the store has answered a LoadProduct.</summary>
	public bool StoreInitialized { get; set; }

	// Both are only ever changed by the test calls below; they live on the instance, so an engine
	// reset (which destroys it) brings the store back to unpaid.
	string productPrice;
	bool purchaseSucceeds;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>Test call: the price the store gives for the product (null: none).</summary>
	public static void SetProductPriceForTest(string price)
	{
		Instance.productPrice = price;
	}

	/// <summary>Test call: whether BuyProduct calls the success callback.</summary>
	public static void SetPurchaseSucceedsForTest(bool succeeds)
	{
		Instance.purchaseSucceeds = succeeds;
	}

	/// <summary>The store answers at once, with the product's price if it has one.</summary>
	public void LoadProduct()
	{
		StoreInitialized = true;
	}

	/// <summary>Null while the product has no price.</summary>
	public string GetProductPrice(string productId)
	{
		return productId == productIdentifier ? productPrice : null;
	}

	public void BuyProduct(string productId, string userId, string appId, string locale, StoreCallback successCallback, StoreCallback failCallback)
	{
		StoreCallback callback = (purchaseSucceeds && productId == productIdentifier) ? successCallback : failCallback;
		if (callback != null) {
			callback(productId);
		}
	}
}
