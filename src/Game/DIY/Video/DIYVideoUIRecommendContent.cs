/*
 * Fills the side panel with recommended video slots, newest video first, leaving out the current
 * video, and destroys the slots on Clean.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.DIY.Video
{
    public class DIYVideoUIRecommendContent : DIYVideoUIBaseContent
    {
		[SerializeField]
		private DIYVideoUIRecommendVideoArea _videoAreaPrefab;

		private List<DIYVideoUIRecommendVideoArea> _videoAreas;

        public override float SizeRatio { get { return 0.195f; } }

		public override void Init()
		{
			InitVideos();
		}

		public override void Clean()
		{
			CleanVideos();
		}

		private void InitVideos()
		{
			List<DIYVideoData> videos = RecordData.VideoDatas;
			DIYVideoData currVideo = RecordData.CurrVideoData;

			// Builds at least 5 slots, padded with empty slots. Example: 3 videos including the
			// current one give totalCount 5 and six steps with j from 2 to -3; one is skipped,
			// leaving 2 video slots and 3 empty ones.
			int totalCount = Mathf.Max(videos.Count - 1, 5);
			_videoAreas = new List<DIYVideoUIRecommendVideoArea>(totalCount);
			bool foundCurrVideo = false;
			for (int i = totalCount, j = videos.Count - 1; i >= 0; i--, j--)
			{
				DIYVideoData video = (j >= 0) ? videos[j] : null;
				// Only the first match is skipped; if the current video is null, that first match
				// is an empty slot.
				if ((!foundCurrVideo) && (video == currVideo)) 
				{
					foundCurrVideo = true;
					continue;
				}

                DIYVideoUIRecommendVideoArea videoArea = ZenmeNia.TallenorLoad.Instantiate<DIYVideoUIRecommendVideoArea>(_videoAreaPrefab.gameObject, transform, ZenmeNia.TallenorLoad.TransStayOption.Local);
				videoArea.VideoData = video;
				videoArea.Init();
				_videoAreas.Add(videoArea);
			}
		}

		private void CleanVideos()
		{
			if (_videoAreas == null)
			{
				return;
			}

            foreach (DIYVideoUIRecommendVideoArea videoArea in _videoAreas)
            {
                Destroy(videoArea.gameObject);
            }
            _videoAreas = null;
		}

    }
}
