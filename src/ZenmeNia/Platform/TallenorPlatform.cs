using System;
using UnityEngine;

namespace ZenmeNia.Platform
{
	public class TallenorPlatform
	{
        #region API

        public static string UUID
        {
            get
            {
                return "Android_UniqueId";
            }
        }

        public static bool IsVideoSupported {
			get {
				// Disable Video For Unity 2017.2.0f3
				return false;
			}
		}

		public static bool IsIOS5 {
			get {
				int sys = 0; 
				string os = SystemInfo.operatingSystem.Replace ("iPhone OS ", String.Empty);
				// Only the first character is parsed, so version 15 reads as 1.
				int.TryParse (os.Substring (0, 1), out sys);
				return sys == 5;
			}
		}

        /// <summary>
        /// A device is a low-end device if the screen resolution is below threshold.
        /// </summary>
        public static bool IsLowEndDevice
        {
            get
            {
                return IsLowResolutionDevice;
            }
        }

        /// <summary>
        /// A deivce is a high-end device if the screen resolution is above threshold.
        /// </summary>
        public static bool IsHighEndDevice
        {
            get
            {
                return IsHighResolutionDevice;
            }
        }

        public static bool IsLowResolutionDevice {
			get {
				// Low and high are judged by screen height alone: below 600 pixels, or above 1024.
				return Screen.height < 600;
			}
		}

		public static bool IsHighResolutionDevice {
			get {
				return Screen.height > 1024;
			}
		}

        public static bool CameraDeviceIsAvailable
        {
            get
            {
                return true;
            }
        }

		public static float ScreenshotScaleRatio {
			get {
				if (IsHighResolutionDevice) {
					return 0.5f;
				} else if (IsLowEndDevice && !IsLowResolutionDevice) {
					// Half Resolution For Low CPU Device
					return 0.5f;
				} else {
					return 1.0f;
				}
			}
		}

        #endregion
	}
}
