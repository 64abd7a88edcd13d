/*
 * Wraps the item, inventory, shop and store-payment endpoints. Every list getter posts to the same
 * get-items endpoint, and they differ only in which fetch flags they set. Buy, use and chest
 * requests return CallApi's result, and their responses come back with a cmdId.
 * OnSMFRespondsRecieved routes each response cmd to its delegate and ignores unknown ones.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class ItemService : BaseService
    {
        public Action<JSONObject> OnItemDataRecieved;
        public Action<int, JSONObject> OnItemBought;
        public Action<int, JSONObject> OnItemUsed;
        public Action<JSONObject> OnItemError;
        public Action<JSONObject> OnStorePurchaseVerified;
        public Action<int, JSONObject> OnOpenChest;

        /// <summary>
        /// Sends the version hash with all five fetch flags on. The narrower getters below send no
        /// hash.
        /// </summary>
        public void GetAllItemInfo(string version)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("itemListVersionHash", version);
            obj.AddField("fetchItemList", true);
            obj.AddField("fetchInventory", true);
            obj.AddField("fetchSaleList", true);
            obj.AddField("fetchTagList", true);
            obj.AddField("fetchCategoryList", true);

            CallApi("v1.0/item/get-items.json", obj);
        }

        /// <summary>
        /// This and the next four getters each set exactly one flag true, for example GetInventory
        /// sends only fetchInventory.
        /// </summary>
        public void GetItemList()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("fetchItemList", true);
            obj.AddField("fetchInventory", false);
            obj.AddField("fetchSaleList", false);
            obj.AddField("fetchTagList", false);
            obj.AddField("fetchCategoryList", false);

            CallApi("v1.0/item/get-items.json", obj);
        }

        public void GetInventory()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("fetchItemList", false);
            obj.AddField("fetchInventory", true);
            obj.AddField("fetchSaleList", false);
            obj.AddField("fetchTagList", false);
            obj.AddField("fetchCategoryList", false);

            CallApi("v1.0/item/get-items.json", obj);
        }

        public void GetSaleList()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("fetchItemList", false);
            obj.AddField("fetchInventory", false);
            obj.AddField("fetchSaleList", true);
            obj.AddField("fetchTagList", false);
            obj.AddField("fetchCategoryList", false);

            CallApi("v1.0/item/get-items.json", obj);
        }

        public void GetTagList()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("fetchItemList", false);
            obj.AddField("fetchInventory", false);
            obj.AddField("fetchSaleList", false);
            obj.AddField("fetchTagList", true);
            obj.AddField("fetchCategoryList", false);

            CallApi("v1.0/item/get-items.json", obj);
        }

        public void GetCategoryList()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("fetchItemList", false);
            obj.AddField("fetchInventory", false);
            obj.AddField("fetchSaleList", false);
            obj.AddField("fetchTagList", false);
            obj.AddField("fetchCategoryList", true);

            CallApi("v1.0/item/get-items.json", obj);
        }

        /// <summary>
        /// The response arrives later as BuyItem, and OnItemBought receives its cmdId.
        /// </summary>
        public int BuyItem(int itemId, int amount, int price)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("itemId", itemId);
            obj.AddField("amount", amount);
            obj.AddField("price", price);

            return CallApi("v1.0/item/buy-item.json", obj);
        }

        /// <summary>
        /// itemIds is nested unchanged under the itemIds field.
        /// </summary>
        public int UseItem(JSONObject itemIds)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("itemIds", itemIds);

            return CallApi("v1.0/item/use-item.json", obj);
        }

        public void UnwearItem(string type, int userId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("type", type);
            obj.AddField("userId", userId);

            CallApi("v1.0/item/unwear-item.json", obj);
        }

        public int OpenChest(int itemId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("itemId", itemId);

            return CallApi("v1.0/item/open-chest.json", obj);
        }

        /// <summary>
        /// The wire field names are snake_case, except userSegment. The answer comes back as Verify
        /// and goes to OnStorePurchaseVerified.
        /// </summary>
        public void VerifyStorePurchases(int package_id, string storeType, string receipt, string productId,
            string servicePurchaseToken, int userSegment)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("package_id", package_id);
            obj.AddField("type", storeType);
            obj.AddField("receipt_data", receipt);
            obj.AddField("product_id", productId);
            obj.AddField("service_purchase_token", servicePurchaseToken);
            obj.AddField("userSegment", userSegment);

            CallApi("v1.0/payment/verify.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;
            int cmdId = !SMFObject.HasField("cmdId") ? -1 : (int) SMFObject["cmdId"].n;

            // GetItems responses from every getter land on OnItemDataRecieved, so its listener
            // must check which lists the payload holds. An Error case here sees the same response
            // that ErrorService handles.
            switch (cmd)
            {
                case "GetItems":
                    OnItemDataRecieved?.Invoke(SMFObject);
                    break;
                case "BuyItem":
                    OnItemBought?.Invoke(cmdId, SMFObject);
                    break;
                case "UseItem":
                    OnItemUsed?.Invoke(cmdId, SMFObject);
                    break;
                case "Error":
                    OnItemError?.Invoke(SMFObject);
                    break;
                case "Verify":
                    OnStorePurchaseVerified?.Invoke(SMFObject);
                    break;
                case "OpenChest":
                    OnOpenChest?.Invoke(cmdId, SMFObject);
                    break;
            }
        }
    }
}
