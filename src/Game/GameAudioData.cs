/*
 * Stores clip paths as string constants for the audio system and returns a background music id for
 * each scene through ITallenorAudioData. The paths are relative strings grouped by folder, and the
 * music lookup ignores the scene id it is given.
 */
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The game's sound clips by path, and the background music of each scene.
    /// </summary>
    public class GameAudioData : ITallenorAudioData
    {
        /// <summary>
        /// Effect clips sit under the sound folder; the voice lines further down sit under the
        /// voice folder and all begin with player@, which the constant names mirror as player_.
        /// </summary>
        public const string DIY_Cut_MoveingOut = "sound/diy_cut_movingout";
        public const string DIY_Cut_Scissors = "sound/diy_cut_scissors";
        public const string DIY_Decoration_Placing = "sound/diy_decoration_placing";
        public const string DIY_EditBox_Delete = "sound/diy_editbox_delete";
        public const string DIY_Paint_Brush = "sound/diy_paint_brush";
        public const string DIY_Pattern_Drag = "sound/diy_pattern_drag";
        public const string Request_Follow_Unhappy = "sound/request_follow_unhappy";
        public const string Request_New_Content = "sound/request_new_content";
        public const string player_dress_clothes = "voice/player@dress_clothes";
        public const string player_dress_nolike = "voice/player@dress_nolike";
        public const string player_dress_shoes = "voice/player@dress_shoes";
        public const string player_salon_smile = "voice/player@salon_smile";
        public const string player_salon_zhangwang = "voice/player@salon_zhangwang";
        public const string player_salon_zhaojingzi = "voice/player@salon_zhaojingzi";

        /// <summary>
        /// TallenorAudioID holds no music track yet, so every scene plays none.
        /// </summary>
        public TallenorAudioID GetSceneBgMusicID(TallenorSceneID sceneId)
        {
            return TallenorAudioID.None;
        }
    }
}
