/*
 * Moves material main textures between skinned mesh renderers, PNG files and the reference-counted
 * loader in DIYCustomizedHelper. GenerateTextureDatas saves each material's texture and returns
 * the file names. GenerateTextureContent loads such names back as customized textures, AddTextures
 * assigns them to materials, and CleanTextures releases them. CaptureDressIcon renders the dress
 * alone with a temporary orthographic camera and then restores its parent, layer and transform;
 * GenerateIconData saves the result.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game.DIY.Customized
{
    public static class DIYCustomizedTextureHelper
    {
        /// <summary>
        /// Textures go into slots 0, 1, 2… in the set's enumeration order, which a HashSet does not
        /// tie to insertion order. Each renderer starts again at slot 0, and textures beyond its
        /// material count are skipped.
        /// </summary>
        public static void AddTextures(HashSet<Texture> textures, List<SkinnedMeshRenderer> smrs)
        {
            foreach (var smr in smrs)
            {
                int m_i = 0;
                // Reading materials gives per-renderer instances, so assigning textures does not
                // change shared materials.
                var materials = smr.materials;

                foreach (var tex in textures)
                {
                    if (m_i >= materials.Length) { break; }
                    materials[m_i].mainTexture = tex;
                    m_i++;
                }
            }
        }

        /// <summary>
        /// Releases one reference per texture; clearing the set keeps a second call from releasing
        /// them again.
        /// </summary>
        public static void CleanTextures(HashSet<Texture> textures)
        {
            foreach (var texture in textures)
            {
                DIYCustomizedHelper.UnloadTexture(texture);
            }

            textures.Clear();
        }
        
        public static List<string> GenerateTextureDatas(SkinnedMeshRenderer smr, string pathPrefix)
        {
            var materials = smr.materials;
            var texturePaths = new List<string>(materials.Length);
            // The index advances only for materials with a Texture2D, so names stay consecutive.
            // For example, prefix "hat" with materials [tex, none, tex] gives "hat_0.png" and
            // "hat_1.png".
            int index = 0;
            foreach (var material in materials)
            {
                var texture = material.mainTexture as Texture2D;
                if (texture == null)
                {
                    continue;
                }
                
                string fileName = string.Format("{0}_{1}", pathPrefix, index);
                fileName = DIYCustomizedHelper.SaveTexture(texture, fileName);
                
                texturePaths.Add(fileName);
                
                index++;
            }

            return texturePaths;
        }

        /// <summary>
        /// Returns an empty string when the capture produces no texture.
        /// </summary>
        public static string GenerateIconData(GameObject dressGo, int iconSize, string pathPrefix)
        {
            var texture = CaptureDressIcon(dressGo, iconSize);
            if (texture == null)
            {
                return string.Empty;
            }

            string fileName = pathPrefix + "_icon";
            fileName = DIYCustomizedHelper.SaveTexture(texture, fileName);

            return fileName;
        }

        private static Texture2D CaptureDressIcon(GameObject dressGo, int iconSize)
        {
            Transform trans = dressGo.transform;
            var parent = trans.parent;
            // Snapshot of the local transform, reapplied after the dress is reparented back.
            var transInfo = new TallenorTransformInfo(trans, true);
            var layer = dressGo.layer;

            // The dress is detached and moved to layer 31 so that the capture camera, which culls
            // to that one layer, sees only the dress.
            TallenorLoad.SetParent(dressGo, null, TallenorLoad.TransStayOption.Non);
            trans.SetSelfAndChildLayer(31);
            
            var smr = dressGo.GetComponentInChildren<SkinnedMeshRenderer>();
            var bounds = smr.bounds;
            var camera = GenerateCaptureCamera(trans, bounds, dressGo.layer);
            var screenLenth = Screen.height;
            // A square of screen height centered horizontally; the scale shrinks it to iconSize,
            // e.g. a 1080-pixel-high screen with iconSize 256 gives about 0.237.
            var captureArea = new Rect((Screen.width - screenLenth) / 2f, 0f, screenLenth, screenLenth);
            var capturingScale = (float) iconSize / screenLenth;
            var texture = TallenorShot.CaptureScreen(captureArea, camera, capturingScale, TextureFormat.ARGB32, 2);
            
            // The temporary camera is destroyed before the dress's layer and parent are restored.
            Object.Destroy(camera.gameObject);
            
            trans.SetSelfAndChildLayer(layer);
            TallenorLoad.SetParent(dressGo, parent, TallenorLoad.TransStayOption.Local);
            transInfo.ApplyToTransform(trans);
            return texture;
        }

        private static Camera GenerateCaptureCamera(Transform dressTrans, Bounds dressBounds, int layer)
        {
            var camera = TallenorLoad.InstantiateOrCreate<Camera>(string.Empty, null, TallenorLoad.TransStayOption.Non);
            var cameraTran = camera.transform;
            
            // The camera sits one bounds-depth in front of the dress and looks back along its
            // forward axis. With a far plane of twice that depth, the whole bounds falls inside
            // the view.
            cameraTran.position = dressBounds.center + dressBounds.size.z * dressTrans.forward;
            cameraTran.rotation = Quaternion.LookRotation(-dressTrans.forward, dressTrans.up);
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = new Color(1, 1, 1, 0);
            camera.cullingMask = 1 << layer;
            camera.depth = -10f;
            camera.orthographic = true;
            // Orthographic size is half the view height, so using the larger extent fits whichever
            // of width or height is bigger; the background is transparent.
            camera.orthographicSize = Mathf.Max(dressBounds.extents.x, dressBounds.extents.y);
            camera.nearClipPlane = 0;
            camera.farClipPlane = dressBounds.size.z * 2f;
            
            return camera;
        }

        /// <summary>
        /// The set removes duplicates when materials share a texture.
        /// </summary>
        public static HashSet<Texture> CollectTextureContent(List<SkinnedMeshRenderer> smrs)
        {
            var result = new HashSet<Texture>();
            foreach (var smr in smrs)
            {
                var materials = smr.materials;

                foreach (var mat in materials)
                {
                    var texture = mat.mainTexture;
                    if (texture != null)
                    {
                        result.Add(mat.mainTexture);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Paths whose files cannot be loaded are skipped; each loaded texture holds one reference
        /// until CleanTextures.
        /// </summary>
        public static HashSet<Texture> GenerateTextureContent(List<string> assetPaths)
        {
            var result = new HashSet<Texture>();
            foreach (var texData in assetPaths)
            {
                var tex = DIYCustomizedHelper.LoadTexture(texData, true);
                if (tex != null)
                {
                    result.Add(tex);
                }
            }

            return result;
        }
    }
}
