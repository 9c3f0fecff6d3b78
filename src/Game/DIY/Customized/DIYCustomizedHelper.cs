/*
 * Loads textures and sprites from Unity Resources or, for customized assets, from PNG files on
 * disk, and shares each loaded object among callers by reference counting. LoadTexture and
 * LoadSprite choose the create and destroy delegates. LoadAsset then checks a path-to-object
 * cache: a hit adds a reference, and a miss creates the object and records it in both dictionaries
 * with a count of one. Each load should be balanced by an Unload or UnReferenceAsset call. When
 * the count reaches zero, the object leaves both maps and is freed through its stored delegate or
 * through Resources.UnloadAsset. SaveTexture writes the PNGs that the customized path later reads
 * back.
 */
using System.Collections.Generic;
using System.IO;
using Game.DIY;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.DIY.Customized
{
    public static class DIYCustomizedHelper
    {
        /// <summary>
        /// Bookkeeping for one cached object: how many holders share it, the path it was cached
        /// under so the reverse map can be cleared, and how it must be freed.
        /// </summary>
        private class AssetReferenceCounter
        {
            public int ReferenceCount;
            public string Path = string.Empty;
            public bool IsExternal;
            public System.Action<Object> DestroyExternalFunc;
        }

        /// <summary>
        /// Mirrors _assetPaths in the other direction; LoadAsset adds to both maps together and
        /// UnReferenceAsset removes from both together.
        /// </summary>
        private static Dictionary<Object, AssetReferenceCounter> _assetPools = new Dictionary<Object, AssetReferenceCounter>();
        private static Dictionary<string, Object> _assetPaths = new Dictionary<string, Object>();

        private static System.Func<string, Texture2D> _createExteranlTextureFunc;
        private static System.Action<Object> _destroyExternalTextureFunc;

        private static System.Func<string, Sprite> _createExteranlSpriteFunc;
        private static System.Action<Object> _destroyExternalSpriteFunc;

        /// <summary>
        /// With isCustomized false the delegates stay null, so LoadAsset falls back to
        /// Resources.Load; with true the path is resolved to a file through DIYCustomizedData.
        /// </summary>
        public static Texture2D LoadTexture(string path, bool isCustomized)
        {
            System.Func<string, Texture2D> createExteranlFunc = null;
            System.Action<Object> destroyExternalFunc = null;
            if (isCustomized)
            {
                createExteranlFunc = CreateExternalTexture;
                destroyExternalFunc = DestroyExternalTexture;
            }

            return LoadAsset(path, createExteranlFunc, destroyExternalFunc);
        }

        private static Texture2D CreateExternalTexture(string path)
        {
            var fullPath = DIYCustomizedData.GetAssetFullPath(path);
            // A missing file yields null, and LoadAsset then caches nothing for this path.
            if (!File.Exists(fullPath))
            {
                return null;
            }
            byte[] fileData = File.ReadAllBytes(fullPath);
            // The 2x2 size is only a starting size; LoadImage replaces it with the decoded image's
            // size, and passing true drops the CPU-side copy after upload.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(fileData, true);
            return texture;
        }

        private static void DestroyExternalTexture(Object textureObj)
        {
            if (textureObj == null)
            {
                return;
            }

            Object.Destroy(textureObj);
        }

        public static void UnloadTexture(Texture texture)
        {
            UnloadAsset(texture);
        }

        /// <summary>
        /// Overwrites any existing file and returns the relative name, e.g. "dress_0" becomes
        /// "dress_0.png", which is the form LoadTexture and LoadSprite take with isCustomized set.
        /// </summary>
        public static string SaveTexture(Texture2D texture, string fileName)
        {
            var textureFileName = fileName + ".png";
            var fullPath = DIYCustomizedData.GetAssetFullPath(textureFileName);
            var data = texture.EncodeToPNG();
            File.WriteAllBytes(fullPath, data);
            return textureFileName;
        }

        public static Sprite LoadSprite(string path, bool isCustomized)
        {
            System.Func<string, Sprite> createExteranlFunc = null;
            System.Action<Object> destroyExternalFunc = null;
            if (isCustomized)
            {
                createExteranlFunc = CraeteExteranlSprite;
                destroyExternalFunc = DestroyExteranlSprite;
            }

            return LoadAsset(path, createExteranlFunc, destroyExternalFunc);
        }

        /// <summary>
        /// The sprite covers the whole texture with a centered pivot; the texture is not tracked in
        /// the pool on its own and is freed with the sprite.
        /// </summary>
        private static Sprite CraeteExteranlSprite(string path)
        {
            var texture = CreateExternalTexture(path);
            if (texture == null)
            {
                return null;
            }
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            return sprite;
        }

        private static void DestroyExteranlSprite(Object spriteObj)
        {
            if (spriteObj == null)
            {
                return;
            }

            // The backing texture came from CreateExternalTexture and has no pool entry, so it is
            // destroyed here before the sprite.
            var sprite = spriteObj as Sprite;
            if (sprite != null)
            {
                DestroyExternalTexture(sprite.texture);
            }
            
            UnityEngine.Object.Destroy(spriteObj);
        }

        public static void UnloadSprite(Sprite sprite)
        {
            UnloadAsset(sprite);
        }
        
        /// <summary>
        /// Only objects that LoadAsset cached are counted; anything else is ignored.
        /// </summary>
        public static void ReferenceAsset(Object asset)
        {
            if (asset == null)
            {
                return;
            }

            if (!_assetPools.ContainsKey(asset))
            {
                return;
            }

            var assetCounter = _assetPools[asset];
            assetCounter.ReferenceCount++;
        }
        
        public static void UnReferenceAsset(Object asset)
        {
            if (asset == null)
            {
                return;
            }

            if (!_assetPools.ContainsKey(asset))
            {
                return;
            }

            var assetCounter = _assetPools[asset];
            assetCounter.ReferenceCount--;
            // For example, an asset loaded twice has a count of 2: the first release leaves 1 and
            // returns here, and the second reaches 0 and frees it.
            if (assetCounter.ReferenceCount > 0)
            {
                return;
            }
            
            _assetPools.Remove(asset);
            // Clearing the path lets the next load of the same path create a fresh object.
            _assetPaths.Remove(assetCounter.Path);

            if (assetCounter.IsExternal)
            {
                assetCounter.DestroyExternalFunc(asset);
            }
            else
            {
                Resources.UnloadAsset(asset);
            }
        }

        private static T LoadAsset<T>(string path, System.Func<string, T> externalCreateFunc, System.Action<Object> externalDestroyFunc) where T : Object
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // A cache hit ignores the delegates passed in. A path already cached as another type,
            // such as a texture when a sprite is asked for, returns null and adds no reference.
            if (_assetPaths.ContainsKey(path))
            {
                var allosset = _assetPaths[path];
                if (!(allosset is T))
                {
                    return null;
                }
                
                ReferenceAsset(allosset);
                return allosset as T;
            }

            // Whether a create delegate was supplied decides how the object is freed later.
            bool isExternal = externalCreateFunc != null;
            T asset = isExternal ? externalCreateFunc(path) : Resources.Load<T>(path);
            if (asset == null)
            {
                return null;
            }

            _assetPaths.Add(path, asset);
            _assetPools.Add(asset, new AssetReferenceCounter { Path = path, IsExternal = isExternal, ReferenceCount = 1, DestroyExternalFunc = externalDestroyFunc });

            return asset;
        }

        private static void UnloadAsset(Object asset)
        {
            UnReferenceAsset(asset);
        }
    }
}
