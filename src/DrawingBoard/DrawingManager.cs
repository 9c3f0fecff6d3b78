/*
 * Drives the drawing UI: tool choice, each tool's content entries, thickness sizes, the
 * Ok/Clean/Undo/Redo buttons, and pointer input. Choosing a tool destroys the previous drawer and
 * instantiates the tool's drawer prefab, then passes it the content area, the tool, the current
 * content and the thickness. The drawer reports finished elements through OnElementDrawed; they
 * are added to DrawingHistory and the button states are refreshed. Update sends the first touch on
 * mobile, or the left mouse button elsewhere, to the drawer as start, move and end. Ok captures
 * the canvas and raises OnTextureGenerated with the texture.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ZenmeNia;

namespace DrawingBoard
{
    public class DrawingManager : MonoBehaviour
    {
        [SerializeField]
        private DrawingHistory _history;

        [SerializeField]
        private DrawingContentArea _contentArea;

        #region Tool
        [Header("Tool")]
        [SerializeField]
        private GridLayoutGroup _toolGrid;
        [SerializeField]
        private DrawingTool[] _tools;
        private DrawingTool _currTool;
        #endregion

        #region Tool Content
        [Header("Tool Content")]
        [SerializeField]
        private GridLayoutGroup _toolContentGrid;
        [SerializeField]
        private DrawingToolContent[] _toolContents;

        /// <summary>
        /// Copied onto every DrawingColorTool in InitTools.
        /// </summary>
        [SerializeField]
        private Color[] _toolContentColors;
        private DrawingToolContent _currToolContent;
        #endregion

        #region Line Thickness Size
        [Header("Thickness Size")]
        [SerializeField]
        private Transform _sizeParent;
        [SerializeField]
        private DrawingThicknessSize[] _thicknessSizes;
        private DrawingThicknessSize _currThicknessSize;
        #endregion

        /// <summary>
        /// Number of frames to wait before the first tool is selected.
        /// </summary>
        [SerializeField]
        private int _initContentDelayFrame = 2;
        /// <summary>
        /// Null until the first tool is selected, so Update ignores input until then.
        /// </summary>
        private DrawingDrawer _currDrawer;

        /// <summary>
        /// SaveContent does nothing when this has no subscriber, so the canvas is captured only if
        /// someone receives the texture.
        /// </summary>
        public event Action<Texture2D> OnTextureGenerated;

        #region Init
        /// <summary>
        /// Runs before any Start, so _contentArea and _history are resolved before InitTools and
        /// InitButtons use them.
        /// </summary>
        private void Awake()
        {
            InitGlobalObjects();
        }

        private void Start()
        {
            // InitThicknessSizes selects a size while no drawer exists yet; SwitchDrawer pushes
            // that size once the delayed tool selection creates the drawer.
            InitTools();
            InitThicknessSizes();
            InitButtons();
        }

        private void Update()
        {
            if (_currDrawer == null)
            {
                return;
            }

            if (Application.isMobilePlatform)
            {
                // Only touch 0 is read. Phases other than Began, Moved and Ended call nothing.
                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            DrawStart(touch.position);
                            break;
                        case TouchPhase.Moved:
                            DrawMove(touch.position);
                            break;
                        case TouchPhase.Ended:
                            DrawEnd();
                            break;
                    }
                }
            }
            else
            {
                // The down check comes first, so the press frame only starts a stroke and the
                // release frame only ends it. DrawMove runs every frame in between, even if the
                // mouse does not move.
                if (Input.GetMouseButtonDown(0))
                {
                    DrawStart(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    DrawEnd();
                }
                else if (Input.GetMouseButton(0))
                {
                    DrawMove(Input.mousePosition);
                }
            }
        }

        private void InitGlobalObjects()
        {
            if (_contentArea == null)
            {
                // Searches this object and its children when no content area is assigned.
                _contentArea = GetComponentInChildren<DrawingContentArea>();
            }

            if (_history == null)
            {
                _history = gameObject.GetOrAddComponent<DrawingHistory>();
            }
        }
        #endregion

        #region Content
        /// <summary>
        /// These forward to DrawingContentArea fields that it reads only in its Start, so they have
        /// to be set before then.
        /// </summary>
        public int ContentTileRowCount
        {
            get { return _contentArea.TileRowCount; }
            set { _contentArea.TileRowCount = value; }
        }

        public int ContentTileColumnCount
        {
            get { return _contentArea.TileColumnCount; }
            set { _contentArea.TileColumnCount = value; }
        }

        public Vector2 ContentTileSize
        {
            get { return _contentArea.TileSize; }
            set { _contentArea.TileSize = value; }
        }

        public int ContentTextureSize
        {
            get { return _contentArea.CanvasTextureSize; }
            set { _contentArea.CanvasTextureSize = value; }
        }
        #endregion



        #region Buttons        
        private void SaveContent()
        {
            if (OnTextureGenerated == null)
            {
                return;
            }

            // May be null if the canvas texture was never created; the value is passed to
            // subscribers as is.
            Texture2D texture2d = _contentArea.CaptureCanvas();
            OnTextureGenerated(texture2d);
        }

        private void CleanContent()
        {
            // Resets the canvas color and items, then drops the history without undoing entries,
            // so no undo or redo is possible afterwards.
            _contentArea.ResetCanvas();
            _history.Clean();

            UpdateButtonStatus();
        }

        /// <summary>
        /// Button states are refreshed only when the history actually moved.
        /// </summary>
        private void UndoContent()
        {
            if (!_history.Undo())
            {
                return;
            }

            UpdateButtonStatus();
        }

        private void RedoContent()
        {
            if (!_history.Redo())
            {
                return;
            }

            UpdateButtonStatus();
        }
        #endregion

        #region Tools
        /// <summary>
        /// Falls back to the DrawingTool components under _toolGrid when the inspector array is
        /// empty. If none are found, no tool is ever selected.
        /// </summary>
        private void InitTools()
        {
            if (_tools == null || _tools.Length <= 0)
            {
                _tools = _toolGrid.GetComponentsInChildren<DrawingTool>();
            }

            if (_tools.Length <= 0)
            {
                return;
            }

            foreach(DrawingTool tool in _tools)
            {
                tool.Onclick += OnSwitchTool;

                // Every color tool gets the same shared color array.
                if(tool is DrawingColorTool)
                {
                    DrawingColorTool colorTool = tool as DrawingColorTool;
                    colorTool.ContentColors = ToolContentColors;
                }
            }

            if(ToolContentColors != null)
            {
                foreach(DrawingTool tool in _tools)
                {
                    if(!(tool is DrawingColorTool))
                    {
                        continue;
                    }

                    DrawingColorTool colorTool = tool as DrawingColorTool;
                    colorTool.ContentColors = ToolContentColors;
                }
            }

            // Selects the first tool after the wait built by TallenorWait.WaitForFrame with
            // _initContentDelayFrame.
            StartCoroutine(TallenorWait.WaitForFrame(_initContentDelayFrame, () =>
            {
                OnSwitchTool(_tools[0]);
            }));
        }

        /// <summary>
        /// Clicking the already selected tool is ignored. The drawer is swapped before the new
        /// contents are built, so the first content selected in InitToolContents reaches the new
        /// drawer.
        /// </summary>
        private void OnSwitchTool(DrawingTool tool)
        {
            if(tool == _currTool)
            {
                return;
            }

            #region Clean
            if (_currTool != null)
            {
                CleanToolContents();
                _currTool.IsSelected = false;
            }
            #endregion

            #region Init
            _currTool = tool;
            SwitchDrawer();

            if (_currTool != null)
            {
                InitToolContents();
                _currTool.IsSelected = true;
            }
            #endregion
        }

        public Color[] ToolContentColors
        {
            get { return _toolContentColors; }
            set { _toolContentColors = value; }
        }

        private void InitToolContents()
        {
            if(_currTool == null)
            {
                return;
            }

            // The tool builds its content entries into the grid and calls OnSwitchToolContent when
            // one is clicked.
            _toolContents = _currTool.InitContents(_toolContentGrid, OnSwitchToolContent);

            if(_toolContents.Length <= 0)
            {
                return;
            }

            ScrollRect scrollRect = _toolContentGrid.GetComponentInParent<ScrollRect>();
            if(scrollRect != null)
            {
                scrollRect.StopMovement();
            }

            // Total height of a one-column list. For example, a cell height of 60, a spacing of 10
            // and 5 items give 60*5 + 10*4 = 340.
            float viewPortHeight = _toolContentGrid.cellSize.y * _toolContents.Length + _toolContentGrid.spacing.y * (_toolContents.Length - 1);
            RectTransform rectTransform = _toolContentGrid.transform as RectTransform;
            if(rectTransform != null)
            {
                // The grid is reset to the top and sized to that height, after StopMovement halts
                // any scroll inertia.
                rectTransform.anchoredPosition = Vector2.zero;
                rectTransform.sizeDelta = new Vector2(0, viewPortHeight);
            }

            // The first entry is selected by default, which also pushes it to the drawer.
            OnSwitchToolContent(_toolContents[0]);
        }

        private void CleanToolContents()
        {
            if(_toolContents == null || _toolContents.Length <= 0)
            {
                return;
            }

            foreach(DrawingToolContent toolContent in _toolContents)
            {
                Destroy(toolContent.gameObject);
            }

            // Cleared so that a second call returns early.
            _toolContents = null;
        }

        /// <summary>
        /// Reselecting the current content does nothing.
        /// </summary>
        private void OnSwitchToolContent(DrawingToolContent toolContent)
        {
            if (_currToolContent == toolContent)
            {
                return;
            }

            #region Clean
            if (_currToolContent != null)
            {
                _currToolContent.IsSelected = false;
            }
            #endregion

            #region Init
            _currToolContent = toolContent;

            if (_currToolContent != null)
            {
                _currToolContent.IsSelected = true;
            }

            UpdateDrawerByToolContent();

            #endregion
        }

        /// <summary>
        /// Both values must exist. During startup the drawer is still null, and SwitchDrawer pushes
        /// the content later.
        /// </summary>
        private void UpdateDrawerByToolContent()
        {
            if(_currToolContent != null && _currDrawer != null)
            {
                _currDrawer.ToolContent = _currToolContent;
            }
        }
        #endregion

        #region Drawer
        /// <summary>
        /// Uses the same fallback as InitTools, from _sizeParent's children, and selects the first
        /// size.
        /// </summary>
        private void InitThicknessSizes()
        {
            if (_thicknessSizes == null || _thicknessSizes.Length <= 0)
            {
                _thicknessSizes = _sizeParent.GetComponentsInChildren<DrawingThicknessSize>();
            }

            if (_thicknessSizes.Length > 0)
            {
                foreach (DrawingThicknessSize thicknessSize in _thicknessSizes)
                {
                    thicknessSize.Onclick += OnSwitchThicknessSize;
                }

                OnSwitchThicknessSize(_thicknessSizes[0]);
            }
        }

        /// <summary>
        /// Unlike tools and contents, there is no same-item check, so clicking the current size
        /// deselects it, reselects it, and pushes it to the drawer again.
        /// </summary>
        private void OnSwitchThicknessSize(DrawingThicknessSize thicknessSize)
        {
            if(_currThicknessSize != null)
            {
                _currThicknessSize.IsSelected = false;
            }

            _currThicknessSize = thicknessSize;

            if (_currThicknessSize != null)
            {
                _currThicknessSize.IsSelected = true;
            }

            UpdateDrawerThicknessSize();
        }

        private void UpdateDrawerThicknessSize()
        {
            if (_currThicknessSize != null && _currDrawer != null)
            {
                _currDrawer.ThicknessSize = _currThicknessSize;
            }
        }

        /// <summary>
        /// After enabling, IsSelected is set again on the current size. When disabling, the current
        /// selection is kept and is not cleared.
        /// </summary>
        private void EnableThicknessSizes(bool enable)
        {
            if(_thicknessSizes == null)
            {
                return;
            }

            foreach(DrawingThicknessSize thicknessSize in _thicknessSizes)
            {
                thicknessSize.IsEnabled = enable;
            }

            if(enable && _currThicknessSize != null)
            {
                _currThicknessSize.IsSelected = true;
            }
        }

        /// <summary>
        /// Only one drawer exists at a time. The old drawer's GameObject is destroyed before the
        /// new one is instantiated under this transform from the tool's DrawerPrefab.
        /// </summary>
        private void SwitchDrawer()
        {
            if(_currDrawer != null)
            {
                Destroy(_currDrawer.gameObject);
                _currDrawer = null;
            }

            if(_currTool == null)
            {
                return;
            }

            _currDrawer = TallenorLoad.Instantiate<DrawingDrawer>(_currTool.DrawerPrefab.gameObject, transform, TallenorLoad.TransStayOption.Non);
            _currDrawer.ContentArea = _contentArea;
            _currDrawer.Tool = _currTool;
            // Subscribed on each new drawer. The old drawer is destroyed rather than unsubscribed.
            _currDrawer.OnElementDrawed += OnDrawed;

            UpdateDrawerByToolContent();
            UpdateDrawerThicknessSize();
            // Thickness buttons are enabled or disabled according to whether the new drawer uses
            // thickness.
            EnableThicknessSizes(_currDrawer.UseThickness);
        }

        private void DrawStart(Vector2 screenPos)
        {
            if(_currDrawer == null)
            {
                return;
            }

            _currDrawer.DrawStart(screenPos);
        }

        private void DrawMove(Vector2 screenPos)
        {
            if (_currDrawer == null)
            {
                return;
            }

            _currDrawer.DrawMove(screenPos);
        }

        private void DrawEnd()
        {
            if (_currDrawer == null)
            {
                return;
            }

            _currDrawer.DrawEnd();
        }

        /// <summary>
        /// Null elements are ignored. Adding an element discards any redo branch in the history.
        /// </summary>
        private void OnDrawed(IDrawingHistoryElement element)
        {
            if (element == null)
            {
                return;
            }

            _history.Add(element);
            UpdateButtonStatus();
        }
        #endregion

        #region Buttons
        [SerializeField]
        private Transform _buttonParent;

        /// <summary>
        /// Keyed by ButtonId. A button whose id is already present is neither added nor subscribed.
        /// </summary>
        private Dictionary<DrawingButton.ButtonID, DrawingButton> _buttons;

        private void InitButtons()
        {
            DrawingButton[] buttons = _buttonParent.GetComponentsInChildren<DrawingButton>();
            // The initial capacity equals the number of buttons found.
            _buttons = new Dictionary<DrawingButton.ButtonID, DrawingButton>(buttons.Length);

            foreach(DrawingButton button in buttons)
            {
                if(!_buttons.ContainsKey(button.ButtonId))
                {
                    button.Onclick += OnButtonClicked;
                    _buttons.Add(button.ButtonId, button);
                }
            }

            UpdateButtonStatus();
        }

        private void EnableButton(DrawingButton.ButtonID buttonId, bool enable)
        {
            // Ids with no button under _buttonParent are skipped.
            if(!_buttons.ContainsKey(buttonId))
            {
                return;
            }

            _buttons[buttonId].IsEnabled = enable;
        }

        private void OnButtonClicked(DrawingButton button)
        {
            switch(button.ButtonId)
            {
                case DrawingButton.ButtonID.Ok:
                    SaveContent();
                    break;
                case DrawingButton.ButtonID.Clean:
                    CleanContent();
                    break;
                case DrawingButton.ButtonID.Undo:
                    UndoContent();
                    break;
                case DrawingButton.ButtonID.Redo:
                    RedoContent();
                    break;
            }
        }

        /// <summary>
        /// After drawing two strokes and undoing both, CanUndo is false and CanRedo is true, so Ok
        /// and Undo are disabled while Clean and Redo stay enabled.
        /// </summary>
        private void UpdateButtonStatus()
        {
            EnableButton(DrawingButton.ButtonID.Ok, _history.CanUndo);
            EnableButton(DrawingButton.ButtonID.Clean, _history.CanUndo || _history.CanRedo);
            EnableButton(DrawingButton.ButtonID.Undo, _history.CanUndo);
            EnableButton(DrawingButton.ButtonID.Redo, _history.CanRedo);
        }
        #endregion
    }
}
