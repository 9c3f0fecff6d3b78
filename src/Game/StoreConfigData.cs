/*
 * Registers the store's purchasable items by pairing each TallenorStoreID with its product
 * identifier string, all added once when the configuration object is constructed.
 */
using UnityEngine;

namespace Game
{
    public class StoreConfigData : ZenmeNia.TallenorStoreConfigData
    {
        public StoreConfigData()
        {
            AddItem(TallenorStoreID.FullVersion, "com.lanberex.diyfashion.fullversion");
            AddItem(TallenorStoreID.NoAds, "com.lanberex.diyfashion.noads");
            AddItem(TallenorStoreID.AllItems, "com.lanberex.diyfashion.allitems");

            AddItem(TallenorStoreID.HairSalon, "com.lanberex.diyfashion.hairsalon");
            AddItem(TallenorStoreID.DressDIY, "com.lanberex.diyfashion.dressdiy");
        }
    }
}
