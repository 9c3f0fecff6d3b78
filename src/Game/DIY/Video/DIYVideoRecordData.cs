/*
 * Keeps the list of recorded videos in a JSON file under the app's persistent data folder. On
 * first access it loads that file, or falls back to an empty record when loading gives null.
 * SaveVideoData writes the content JSON and two cover images under names built from NextVideoId,
 * picks a random title, and drops the oldest videos to stay within VIDEO_MAX_COUNT. It then
 * appends the new entry, keeps it as CurrVideoData, increments the id and rewrites the index file.
 * All file names in the record are relative to the "diy" folder.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ZenmeNia;
using ZenmeNia.Localization;
using System.IO;
using Game.GLD;

namespace Game.DIY.Video {
    public class DIYVideoRecordData {

        #region static

        private const string RECORD_FILE_NAME = "diy_video_data.json";

        private static DIYVideoRecordData _instance;

        [JsonIgnore]
        public static DIYVideoRecordData Instance { get { return _instance ?? (_instance = LoadData()); } }

        private static DIYVideoRecordData LoadData() {
            string path = GetAssetFullPath(RECORD_FILE_NAME);
            var data = TallenorData.LoadFromJsonFile<DIYVideoRecordData>(path);
            return data ?? new DIYVideoRecordData();
        }

        /// <summary>
        /// Always writes the singleton Instance, whichever object triggered the save.
        /// </summary>
        private static void SaveData() {
            string path = GetAssetFullPath(RECORD_FILE_NAME);
            TallenorData.SaveToJsonFile(Instance, path);
        }

        private static string AssetDirectory {
            get {
                // The folder is created on demand, so every save and load path can assume it
                // exists.
                string result = Path.Combine(Application.persistentDataPath, "diy");
                if (!Directory.Exists(result)) {
                    Directory.CreateDirectory(result);
                }
                return result;
            }
        }

        private static string GetAssetFullPath(string path) {
            string result = Path.Combine(AssetDirectory, path);
            return result;
        }

        #endregion

        #region

        public List<DIYVideoData> VideoDatas = new List<DIYVideoData>();

        public int NextVideoId { get; set; }

        public void Save() {
            SaveData();
        }

        /// <summary>
        /// Takes a name relative to the diy folder. Empty names and files that do not exist are
        /// ignored.
        /// </summary>
        private void DeleteFile(string path) {
            if (string.IsNullOrEmpty(path)) {
                return;
            }

            string fullPath = GetAssetFullPath(path);
            if (File.Exists(fullPath)) {
                File.Delete(fullPath);
            }
        }

        public bool SaveVideoData(DIYVideoContentData videoContnetData, Texture2D coverTexture, Texture2D smallCoverTexture, GLDLikeStatusData statusData) {
            // Only the content is null-checked. statusData is read below for the starting counts,
            // so it must not be null either.
            if (videoContnetData == null) {
                return false;
            }

            // get index
            int contentId = NextVideoId;

            // save to file
            string baseName = string.Format("diy_video_{0:D3}", contentId);
            // NextVideoId 7 gives diy_video_007.json, diy_video_007_cover.png and
            // diy_video_007_cover_small.png; ids of 1000 or more use four or more digits.
            string contentName = baseName + ".json";
            bool isSaved = SaveContentData(videoContnetData, contentName);
            // A failed content write returns before anything else changes, so NextVideoId is not
            // consumed and the next attempt reuses the same name.
            if (!isSaved) {
                return false;
            }

            // save cover image to file
            string coverName = baseName + "_cover.png";
            // Null textures are skipped, but the entry still stores their file names.
            SaveCoverTexture(coverTexture, coverName);
            string smallCoverName = baseName + "_cover_small.png";
            SaveCoverTexture(smallCoverTexture, smallCoverName);

            // title data
            var titleData = TallenorData.GetRandomItem(DIYVideoConfigData.Instance.TitleDatas);
            var titleId = titleData != null ? titleData.Id : string.Empty;
            var test = TallenorLocalization.Get("txt_map_video_name");
            // The localized format gets contentId + 1, so video id 0 is titled as number 1.
            var title = string.Format(test, contentId + 1);

            // remove oldest one
            CleanOldVideos();

            // add new video data
            CurrVideoData = new DIYVideoData() {
                ContentAssetPath = contentName,
                CoverAssetPath = coverName,
                SmallCoverAssetPath = smallCoverName,
                TitleId = titleId,
                Title = title,

                LikeCount = statusData.Likes,
                DislikeCount = statusData.Dislikes,
                ViewCount = statusData.Views,

                ViewTime = 0,
            };
            // The new entry goes at the end, so the list stays ordered oldest first, which
            // CleanOldVideos depends on.
            VideoDatas.Add(CurrVideoData);

            // inc id
            ++NextVideoId;

            // Saved after the id increment so numbering continues correctly in the next session.
            SaveData();

            return true;
        }

        private static bool SaveContentData(DIYVideoContentData contnetData, string path) {
            string fullPath = GetAssetFullPath(path);
            bool result = TallenorData.SaveToJsonFile(contnetData, fullPath);
            return result;
        }

        /// <summary>
        /// Expects a name as stored in ContentAssetPath, relative to the diy folder.
        /// </summary>
        public static DIYVideoContentData LoadContentData(string path) {
            string fullPath = GetAssetFullPath(path);
            var result = TallenorData.LoadFromJsonFile<DIYVideoContentData>(fullPath);
            return result;
        }

        private static void SaveCoverTexture(Texture2D texture, string path) {
            if (texture == null) {
                return;
            }
            string fullPath = GetAssetFullPath(path);
            // Encoded as JPEG at quality 80, whatever the extension. LoadImage reads either
            // format.
            var data = texture.EncodeToJPG(80);
            File.WriteAllBytes(fullPath, data);
        }

        public static Texture2D LoadCoverTexture(string path) {
            if (string.IsNullOrEmpty(path)) {
                return null;
            }

            string fullPath = GetAssetFullPath(path);
            if (!File.Exists(fullPath)) {
                return null;
            }

            var recall = File.ReadAllBytes(fullPath);
            // An empty file is treated like a missing one.
            if (recall.Length <= 0) {
                return null;
            }

            // The 2x2 size is a placeholder; LoadImage resizes the texture to the image. Passing
            // true makes the texture non-readable, which frees its CPU-side copy.
            var result = new Texture2D(2, 2, TextureFormat.RGB24, false);
            result.LoadImage(recall, true);
            return result;
        }

        private void CleanOldVideos() {
            // Makes room for the entry about to be added. With 10 stored and a max of 10, one is
            // removed, so there are 10 after adding; with 12 stored, three are removed.
            int removeCount = VideoDatas.Count - DIYVideoConfigData.VIDEO_MAX_COUNT + 1;
            if (removeCount <= 0) {
                return;
            }

            // The oldest entries sit at the front, so their three files are deleted before their
            // entries are cut from the list.
            for (int i = 0; i < removeCount; i++) {
                var removeData = VideoDatas[i];
                DeleteFile(removeData.ContentAssetPath);
                DeleteFile(removeData.CoverAssetPath);
                DeleteFile(removeData.SmallCoverAssetPath);
            }
            VideoDatas.RemoveRange(0, removeCount);
        }

        #endregion

        #region Current

        /// <summary>
        /// Not persisted. In this code it is only set by SaveVideoData, so it is null after a fresh
        /// load.
        /// </summary>
        [JsonIgnore]
        public DIYVideoData CurrVideoData { get; set; }

        #endregion
    }
}
