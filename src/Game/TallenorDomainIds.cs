/*
 * Ids that name the role's renderers and bones and the store's products; store buttons and
 * purchases use the product ids.
 */
namespace Game
{
    public enum TallenorRoleRendererID
    {
        Head,
        Body,
        EyeBall,
        Eyelash,
        EyeBrow,
    }

    public enum TallenorRoleBoneID
    {
        Body,
        Head,
    }

    public enum TallenorStoreID
    {
        None,
        FullVersion,
        NoAds,
        AllItems,
        HairSalon,
        DressDIY,
        Contest,
    }
}
