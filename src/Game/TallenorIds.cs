/*
 * Defines the ids for buttons and sounds, plus a holder that names a button either by enum id or
 * by string key for a simulated click. The constructor decides the mode: the id constructor sets
 * UseButtonID, and the key constructor leaves it false with ButtonID at its default.
 */
namespace Game
{
    /// <summary>
    /// Ids of the UI buttons that are identified by id rather than by key.
    /// </summary>
    public enum TallenorUIButtonID
    {
        /// <summary>
        /// None is 0 and the later members count up from 1 in declaration order, so inserting one
        /// in the middle renumbers every button after it.
        /// </summary>
        None = 0,
        Common_Back,
        Common_Complete,
        Popup_Close,
        Popup_Save,
        Map_Btn_Store,
        Map_Btn_Order,
        Map_Btn_Video,
        Map_Btn_Contest,
        Map_Btn_Hair,
        Map_Btn_MakeupFace,
        Map_Btn_MakeupEyes,
        Map_Btn_NailSalon,
        Map_Btn_PersonalStylist,
        Map_Btn_DressupDesigner,
        Map_Btn_DressupDesigner2,
        Map_Btn_DressupCasual,
        Map_Btn_DressupParty,
        Map_Btn_DressupSummer,
        Map_Btn_DressupUrban,
        Map_Btn_MoreApps,
        DIY_StepPrev,
        DIY_StepNext,
        DIY_StepCleanContent,
        DIY_StyleItem,
        DIY_PaintItem,
        DIY_PatternItem,
        DIY_PatternAlbum,
        DIY_PatternDrawing,
        DIY_PatternShoot,
        DIY_DecorationItem,
        DIY_Request_Avatar,
        DIY_Request_Content_Go,
        DIY_Request_Content_Close,
        DIY_Request_Content_Step,
        DIY_VideoPlay,
        DIY_VideoExit,
        DIY_VideoPost,
        DIY_VideoPopupClose,
    }

    /// <summary>
    /// Names one button, by id or by key, for a simulated click.
    /// </summary>
    public class TallenorUIButtonIDProperty
    {
        public TallenorUIButtonIDProperty(TallenorUIButtonID id)
        {
            UseButtonID = true;
            ButtonID = id;
        }

        /// <summary>
        /// In key mode UseButtonID stays false and ButtonID stays None, so only ButtonKey names the
        /// button; a null key is stored as given.
        /// </summary>
        public TallenorUIButtonIDProperty(string key)
        {
            ButtonKey = key;
        }

        /// <summary>
        /// The setters are private, so the mode chosen at construction cannot change afterwards.
        /// </summary>
        public bool UseButtonID { get; private set; }
        public TallenorUIButtonID ButtonID { get; private set; }
        public string ButtonKey { get; private set; }
    }

    /// <summary>
    /// Sound ids. Configs store them by number, so new values go at the end.
    /// </summary>
    public enum TallenorAudioID
    {
        /// <summary>
        /// Numbers follow declaration order: Button_Click_01 is 1 and Button_Click_03 is 2, so
        /// putting a value between them would shift every stored id that comes after it.
        /// </summary>
        None = 0,
        Button_Click_01,
        Button_Click_03,
        Button_Click_04,
        Button_Click_05,
        Button_Click_06,
        Button_Click_07,
        Box_Open,
        Open_Coins,
        Coins_Drop,
        Fireworks,
        Hair_Salon_Shampoo,
        Hair_Salon_Shower_Head,
        Hair_Salon_Blower,
        Contest_Cards_In,
        Contest_Score_Raising,
        Contest_Miss,
        Contest_VS_In,
        Contest_Plosive,
        Contest_Not_Winning,
        Contest_Negative_Sound,
        Contest_Lighting_Up_Stars,
        Contest_Counting_Down,
        Contest_Cheering,
    }
}
