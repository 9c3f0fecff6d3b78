/*
 * Tool for marking cut points on DIY item models and writing the result out as JSON. The menu
 * picks a scene from the configured scene types and an item from that scene. The switch button
 * loads the item's rough model, attaches a MeshPointDisplayer to each renderer that has cut data,
 * and hides the rest. Taps select points through the displayers, drags and pinches move and scale
 * the model parent, and the output button has each displayer write its points into the scene
 * config before the whole config is saved. In single edit mode the displayer that takes a tap is
 * isolated until a tap misses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using LitJson;
using ZenmeNia;
using TabTale;

namespace Game.DIY.Preprocess
{
    public class MeshPointCollector : MonoBehaviour
    {
        #region UI
        [Header("Menu")]
        [SerializeField] private UnityEngine.UI.Toggle _editModeToggle;
        [SerializeField] private UnityEngine.UI.Dropdown _sceneDropdown;
        [SerializeField] private UnityEngine.UI.Dropdown _itemdDropdown;
        [SerializeField] private UnityEngine.UI.Button _switchItemButton;
        [SerializeField] private UnityEngine.UI.Toggle _keyModeToggle;
        [SerializeField] private UnityEngine.UI.Button _resetButton;
        [SerializeField] private UnityEngine.UI.Button _outputButton;

        private DIYSceneConfigData _currSceneConfigData;
        private DIYItemData _currItemData;

        private void Start()
        {
            InitGestures();
            InitMenu();
        }

        private void InitGestures()
        {
            TapRecognizer tapRecognizer = gameObject.AddComponent<TapRecognizer>();
            tapRecognizer.UseSendMessage = false;
            tapRecognizer.IsExclusive = true;
            tapRecognizer.OnGesture += OnSceneTap;

            DragRecognizer dragRecognizer = gameObject.AddComponent<DragRecognizer>();
            dragRecognizer.UseSendMessage = false;
            dragRecognizer.IsExclusive = true;
            dragRecognizer.OnGesture += OnSceneDrag;

            PinchRecognizer pinchRecognizer = gameObject.AddComponent<PinchRecognizer>();
            pinchRecognizer.UseSendMessage = false;
            pinchRecognizer.IsExclusive = true;
            pinchRecognizer.OnGesture += OnScenePinch;
        }

        private void OnSceneTap(TapGesture gesture)
        {
            RaycastHit hitInfo;
            // Casts against every layer except layer 2. A tap that hits nothing restores all the
            // displayers.
            if (!TallenorRay.RaycastByScreenPos(gesture.Position, out hitInfo, ~(1 << 2)))
            {
                ReActiveMeshDisplayers();
                return;
            }

            TouchMeshDisplayers(hitInfo.collider);
        }

        private void OnSceneDrag(DragGesture gesture)
        {
            Vector3 pos = TallenorRay.GetWorldPosByZ(gesture.Position, 0);
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // Keeps the gap between finger and model, so the model does not jump to the
                    // finger when the drag starts.
                    _dragOffset = _modelParent.transform.position - pos;
                    break;
                case ContinuousGesturePhase.Updated:
                    _modelParent.transform.position = pos + _dragOffset;
                    break;
            }
        }

        private void OnScenePinch(PinchGesture gesture)
        {
            Vector3 pos = TallenorRay.GetWorldPosByZ(gesture.Position, 0);
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    // The gap is divided by the current scale so it can be multiplied by the new
                    // scale during the pinch, which keeps the same model point under the pinch
                    // centre.
                    _pinchOffset = (_modelParent.transform.position - pos) / _currScale;
                    break;
                case ContinuousGesturePhase.Updated:
                    // Each unit of pinch delta changes the scale by a hundredth, clamped to
                    // 0.5..8; for example, a delta of 50 at scale 1 gives 1.5.
                    _currScale = Mathf.Clamp(_currScale + gesture.Delta * 0.01f, 0.5f, 8f);
                    _modelParent.localScale = Vector3.one * _currScale;
                    _modelParent.transform.position = pos + _pinchOffset * _currScale;
                    break;
            }
        }

        private void InitMenu()
        {
            // Runs before the listeners below are added, which is why it selects the first scene
            // by calling OnSceneChanged directly.
            InitSceneOptions();

            _sceneDropdown.onValueChanged.AddListener(OnSceneChanged);
            _itemdDropdown.onValueChanged.AddListener(OnItemChanged);
            _switchItemButton.onClick.AddListener(OnSwitchItem);
            _keyModeToggle.onValueChanged.AddListener(OnKeyPointEnabled);
            _resetButton.onClick.AddListener(OnItemReseted);
            _outputButton.onClick.AddListener(OnOutputData);
            _editModeToggle.onValueChanged.AddListener(OnEditModelChanged);
        }

        private void InitSceneOptions()
        {
            var sceneTypes = DIYConfigData.Instance.SceneConfigAssetPaths.Keys;
            if (sceneTypes.Count <= 0)
                return;

            List<string> sceneOptions = new List<string>(sceneTypes.Count);
            sceneTypes.ForEach(sceneType => { sceneOptions.Add(sceneType); });

            _sceneDropdown.ClearOptions();
            _sceneDropdown.AddOptions(sceneOptions);

            OnSceneChanged(0);
        }

        private void InitItemOptions()
        {
            if (_currSceneConfigData == null)
                return;

            List<string> itemOptions = new List<string>(_currSceneConfigData.ItemDatas.Keys);
            _itemdDropdown.ClearOptions();
            _itemdDropdown.AddOptions(itemOptions);

            OnItemChanged(0);
        }

        public void OnSceneChanged(int optionIndex)
        {
            var optionData = _sceneDropdown.options[optionIndex];
            DIYSceneType sceneType;
            // The option text must parse as a DIYSceneType; if it does not, the current scene and
            // item list are kept.
            if (!optionData.text.ToEnum(out sceneType))
                return;

            // Setting the global scene type is what makes CurrSceneConfigData return this scene's
            // config.
            DIYConfigData.Instance.CurrSceneType = sceneType;
            _currSceneConfigData = DIYConfigData.Instance.CurrSceneConfigData;
            InitItemOptions();
        }

        public void OnItemChanged(int optionIndex)
        {
            if (_currSceneConfigData == null)
                return;

            var optionData = _itemdDropdown.options[optionIndex];
            // Only records the choice; the model is loaded when the switch button is pressed.
            _currItemData = _currSceneConfigData.GetItemData(optionData.text);
        }

        public void OnSwitchItem()
        {
            if (_currItemData == null) return;

            UnloadItemModel();
            LoadItemModel();
        }

        public void OnKeyPointEnabled(bool keyMode)
        {
            if (_currMeshPointDisplayers == null || _currMeshPointDisplayers.Count <= 0)
                return;

            foreach (var displayer in _currMeshPointDisplayers)
                displayer.IsKeyPointMode = keyMode;
        }

        public void OnItemReseted()
        {
            if (_currMeshPointDisplayers == null || _currMeshPointDisplayers.Count <= 0)
                return;

            // When a displayer is isolated in single edit mode, only that one is reset.
            if (_currSelectDisplayer != null)
            {
                _currSelectDisplayer.Reset();
                return;
            }

            foreach (var displayer in _currMeshPointDisplayers)
                displayer.Reset();
        }

        public void OnOutputData()
        {
            if (_currMeshPointDisplayers == null || _currMeshPointDisplayers.Count <= 0)
                return;

            // Displayers push their edited points into the cut data first, because the scene
            // config is what gets serialized, not the displayers.
            foreach (var displayer in _currMeshPointDisplayers)
                displayer.UpdateData();

            string jsonStr = JsonMapper.ToJson(_currSceneConfigData, false);
            Debug.LogError(jsonStr);

            // Writes to a Test folder under Application.dataPath, creating the folder if needed
            // and replacing any earlier file for the same scene.
            string filePath = Path.Combine(Application.dataPath, "Test");
            if (!Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            string sceneType = _currSceneConfigData.SceneType.ToString().ToLower();
            filePath = Path.Combine(filePath, string.Format("diy_config_data_scene_{0}.json", sceneType));
            if (File.Exists(filePath))
                File.Delete(filePath);

            File.WriteAllText(filePath, jsonStr);
        }

        public void OnEditModelChanged(bool single)
        {
            _isSingleEditMode = single;
            // Changing the mode ends any isolation, so every displayer becomes visible again.
            ReActiveMeshDisplayers();
        }
        #endregion

        #region Gestures
        private Vector3 _dragOffset;
        private Vector3 _pinchOffset;
        #endregion

        #region Model
        private const string MODEL_ASSET_ROOT_PATH = "diy";

        [Header("Model")]
        [SerializeField] private Transform _modelParent;
        [SerializeField] private MeshPoint _meshPointPrefab;

        private GameObject _currModel;
        private List<MeshPointDisplayer> _currMeshPointDisplayers;
        private MeshPointDisplayer _currSelectDisplayer;
        private float _currScale = 1.0f;
        private bool _isSingleEditMode = true;

        private void LoadItemModel()
        {
            _modelParent.transform.localPosition = Vector3.zero;
            _modelParent.transform.localScale = Vector3.one;
            DIYItemDressData dressData = _currItemData.GetDressData(DIYTargetItemType.Rough);
            // The path is role/<scene type in lower case>/diy/models/<dress id>, using the item's
            // rough dress data.
            string filePath = string.Format("role/{0}/{1}/models/{2}", _currSceneConfigData.SceneType.ToString().ToLower(), MODEL_ASSET_ROOT_PATH, dressData.DressId);
            _currModel = TallenorLoad.Instantiate(filePath, _modelParent, TallenorLoad.TransStayOption.Non);
            InitMeshDisplayers();
        }

        private void UnloadItemModel()
        {
            if (_currModel == null)
                return;

            // Selection and displayer references are dropped along with the model, so taps and
            // menu actions find no displayers until the next load.
            _currSelectDisplayer = null;
            _currMeshPointDisplayers = null;
            Destroy(_currModel);
            _currModel = null;
        }

        private void InitMeshDisplayers()
        {
            if (_currModel == null) return;

            Renderer[] modelRenderers = _currModel.GetComponentsInChildren<Renderer>();
            _currMeshPointDisplayers = new List<MeshPointDisplayer>(modelRenderers.Length - 1);
            Array.ForEach(modelRenderers, (modelRenderer) =>
            {
                // Renderers are matched to cut data by object name; a renderer without cut data is
                // hidden and gets no displayer.
                var cutData = _currItemData.GetCutData(modelRenderer.name);
                if (cutData == null)
                {
                    modelRenderer.gameObject.SetActive(false);
                    return;
                }

                MeshPointDisplayer meshPointDisplayer = modelRenderer.GetOrAddComponent<MeshPointDisplayer>();
                meshPointDisplayer.PointPrefab = _meshPointPrefab;
                meshPointDisplayer.CutData = cutData;
                _currMeshPointDisplayers.Add(meshPointDisplayer);
            });
        }

        private void TouchMeshDisplayers(Collider hitCollider)
        {
            if (_currMeshPointDisplayers == null)
                return;

            // In multi mode, the first displayer that accepts the touch takes it, and nothing is
            // hidden.
            if (!_isSingleEditMode)
            {
                foreach (var displayer in _currMeshPointDisplayers)
                {
                    if (displayer.TouchPoint(hitCollider))
                        break;
                }
                return;
            }

            // An isolated displayer gets the touch first; if it declines, all displayers are
            // restored and searched from the start.
            if (_currSelectDisplayer != null)
            {
                if (_currSelectDisplayer.TouchPoint(hitCollider))
                    return;
                else
                    ReActiveMeshDisplayers();
            }

            foreach (var displayer in _currMeshPointDisplayers)
            {
                if (displayer.TouchPoint(hitCollider))
                {
                    _currSelectDisplayer = displayer;
                    break;
                }
            }

            // Isolates the chosen displayer by hiding the others; if no displayer accepted the
            // touch, everything stays visible.
            if (_currSelectDisplayer != null)
            {
                foreach (var displayer in _currMeshPointDisplayers)
                {
                    if (displayer != _currSelectDisplayer)
                        displayer.gameObject.SetActive(false);
                }
            }
        }

        private void ReActiveMeshDisplayers()
        {
            if (_currSelectDisplayer == null)
                return;

            // Renderers hidden for lacking cut data are not in this list, so they stay hidden.
            foreach (var displayer in _currMeshPointDisplayers)
            {
                if (displayer != _currSelectDisplayer)
                    displayer.gameObject.SetActive(true);
            }
            _currSelectDisplayer = null;
        }
        #endregion
    }
}
