/*
 * Holds two fixed lookup tables for the map screen: button id to the scene it opens, and a name
 * string to a button id. Both are built once by the constructor, and their setters are private.
 * The two reverse lookups scan a table linearly. Every value occurs only once in its table, so a
 * match is unique. Each lookup has a fallback for no match: an empty string or
 * TallenorUIButtonID.None.
 */
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

namespace Game
{
    public class GameMapData
    {
        /// <summary>
        /// Twelve button-to-scene pairs; Map_Btn_MoreApps and Map_Btn_Store are only in the name
        /// table, so GetBtnIdBySceneId can never return them.
        /// </summary>
        public Dictionary<TallenorUIButtonID, TallenorSceneID> ButtonSceneIdDict
        {
            get;
            private set;
        }

        /// <summary>
        /// Fourteen entries whose keys are name strings such as "map_bank", which maps to
        /// Map_Btn_Store.
        /// </summary>
        public Dictionary<string, TallenorUIButtonID> MapBtnNameIdDict
        {
            get;
            private set;
        }

        public GameMapData()
        {
            initData();
        }

        private void initData()
        {
            // The collection initializer calls Add for each pair, so a duplicate key would throw
            // ArgumentException while GameMapData is being constructed.
            ButtonSceneIdDict = new Dictionary<TallenorUIButtonID, TallenorSceneID>()
            {
                { TallenorUIButtonID.Map_Btn_Contest, TallenorSceneID.Contest },
                { TallenorUIButtonID.Map_Btn_DressupCasual, TallenorSceneID.DressupCasual },
                { TallenorUIButtonID.Map_Btn_DressupDesigner, TallenorSceneID.DressupDesigner },
                { TallenorUIButtonID.Map_Btn_DressupDesigner2, TallenorSceneID.DressupDesigner2 },
                { TallenorUIButtonID.Map_Btn_DressupParty, TallenorSceneID.DressupParty },
                { TallenorUIButtonID.Map_Btn_DressupSummer, TallenorSceneID.DressupSummer },
                { TallenorUIButtonID.Map_Btn_DressupUrban, TallenorSceneID.DressupUrban },
                { TallenorUIButtonID.Map_Btn_Hair, TallenorSceneID.Hairsalon },
                { TallenorUIButtonID.Map_Btn_MakeupEyes, TallenorSceneID.MakeupEyes },
                { TallenorUIButtonID.Map_Btn_MakeupFace, TallenorSceneID.MakeupFace },
                { TallenorUIButtonID.Map_Btn_NailSalon, TallenorSceneID.NailSalon },
                { TallenorUIButtonID.Map_Btn_PersonalStylist, TallenorSceneID.PersonalStylist },
            };

            MapBtnNameIdDict = new DictionaryMapper<string, TallenorUIButtonID>()
            {
                { "map_moreapps", TallenorUIButtonID.Map_Btn_MoreApps },
                { "map_makeup", TallenorUIButtonID.Map_Btn_MakeupFace },
                { "map_elitemakeup", TallenorUIButtonID.Map_Btn_MakeupEyes },
                { "map_urbangal", TallenorUIButtonID.Map_Btn_DressupUrban },
                { "map_chicshack", TallenorUIButtonID.Map_Btn_DressupCasual },
                { "map_partyfever", TallenorUIButtonID.Map_Btn_DressupParty },
                { "map_sunnydreams", TallenorUIButtonID.Map_Btn_DressupSummer },
                { "map_stardust", TallenorUIButtonID.Map_Btn_DressupDesigner },
                { "map_wowfactor", TallenorUIButtonID.Map_Btn_DressupDesigner2 },
                { "map_nailsalon", TallenorUIButtonID.Map_Btn_NailSalon },
                { "map_personalstylist", TallenorUIButtonID.Map_Btn_PersonalStylist },
                { "map_contest", TallenorUIButtonID.Map_Btn_Contest },
                { "map_hairsalon", TallenorUIButtonID.Map_Btn_Hair },
                { "map_bank", TallenorUIButtonID.Map_Btn_Store },
            };
        }

        /// <summary>
        /// Linear search by value; e.g. Map_Btn_Store yields "map_bank", and an id not in the table
        /// yields string.Empty, which callers must read as no match.
        /// </summary>
        public string GetNameByMapBtnId(TallenorUIButtonID pButtonId)
        {
            foreach (var item in MapBtnNameIdDict)
            {
                if (item.Value == pButtonId)
                {
                    return item.Key;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reverse lookup by a linear scan. It returns TallenorUIButtonID.None when no button opens the
        /// scene.
        /// </summary>
        public TallenorUIButtonID GetBtnIdBySceneId(TallenorSceneID pSceneId)
        {
            // e.g. TallenorSceneID.Hairsalon matches the Map_Btn_Hair entry and returns that key.
            foreach (var item in ButtonSceneIdDict)
            {
                if (item.Value == pSceneId)
                {
                    return item.Key;
                }
            }
            return TallenorUIButtonID.None;
        }
    }
}
