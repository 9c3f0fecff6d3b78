using UnityEngine;


namespace ZenmeNia
{
		public static class TextureCompress
		{
				/// <summary>
				/// Re-encodes as JPG, lowering quality by 5 until the data is under limitI KB or quality reaches 5. For
				/// example, 350 KB at quality 100 drops to 95, 90 and so on until it is below 300
				/// KB.
				/// </summary>
				public static Texture2D File (this Texture2D source, int limitI = 300)
				{

						var quality = 100;
						var byteData = source.EncodeToJPG (quality);
						Debug.Log ("图原始读取的字节数 " + (byteData.Length / 1000).ToString ());
						// Quality stops at 5, so a limit the encoder never meets ends the loop
						// with the smallest encoding reached.
						while (byteData.Length / 1024 >= limitI && quality > 5) {
								quality -= 5;
								byteData = source.EncodeToJPG (quality);

								Debug.Log ("当前大小：" + byteData.Length / 1000);
						}
			// LoadImage replaces the 2x2 placeholder size with the decoded size.
			var tex2d = new Texture2D(2,2);
						tex2d.LoadImage (byteData, false);

						Debug.Log ("压缩成功，当前大小：" + byteData.Length / 1000);
						Debug.LogError (tex2d.width);
						return tex2d;
				}

				/// <summary>
				/// Scales so the shorter side becomes min(Screen.height/2, 512). The size argument
				/// is always overwritten.
				/// </summary>
				public static Texture2D Size (Texture2D source, int size = 512)
				{
						// Derived the final size of the image according to the resolution of the phone.
						size = Screen.height / 2;
						if (size > 512) {
								size = 512;
						}
						int oldSizeMin = Mathf.Min (source.width, source.height);
						// If the original image is smaller than the final image returns null.
						if (oldSizeMin < size) {
								return null;
						}

						// The ratio of the old image size and the new image size
						float rateOfDiff = (float)size / (float)oldSizeMin;

						// New Image WidthHeight size
						int newWidth = (int)(source.width * rateOfDiff);
						int newHeight = (int)(source.height * rateOfDiff);

						// Create a new picture
						var newTexture = new Texture2D (newWidth, newHeight, source.format, false);

						for (int x = 0; x < newWidth; x++) {
								for (int y = 0; y < newHeight; y++) {

										// Bilinear sampling needs a readable source texture.
										Color newColor = source.GetPixelBilinear ((float)x / (float)newWidth, (float)y / (float)newHeight);

										// Render each point of the new image one by one
										newTexture.SetPixel (x, y, newColor);
								}
						}

						newTexture.Apply ();
						return newTexture;
				}
		}
}
