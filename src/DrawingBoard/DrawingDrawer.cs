/*
 * Base for the board's drawers, turning a press, drag and release on screen into one drawn entity
 * on the content area. DrawStart converts the screen position to canvas space and refuses points
 * outside the drawable area. It then asks the subclass to create its entity, reports the returned
 * history element through OnElementDrawed, pushes the current tool, content and thickness into
 * that entity, and only then starts it. DrawMove and DrawEnd act only while HasEntity is true, and
 * tool, content and thickness assigned between presses are stored and applied at the next
 * DrawStart.
 */
using UnityEngine;

namespace DrawingBoard
{
    public abstract class DrawingDrawer : MonoBehaviour
    {
        public event System.Action<IDrawingHistoryElement> OnElementDrawed;

        [SerializeField]
        private DrawingContentArea _contentArea;
        [SerializeField]
        private DrawingTool _tool;
        [SerializeField]
        private DrawingToolContent _toolContent;
        [SerializeField]
        private DrawingThicknessSize _thicknessSize;
        
        [SerializeField]
        private bool _useThickness = true;
        private Transform _entityParent;
        private Vector3 _entityInitPos = new Vector3(0, 0, 1);


        internal abstract void UpdateByTool(DrawingTool tool);
        internal abstract void UpdateByToolContent(DrawingToolContent toolContent);
        internal abstract void UpdateByThicknessSize(DrawingThicknessSize thicknessSize);

        public DrawingContentArea ContentArea
        {
            get { return _contentArea; }
            set { _contentArea = value; }
        }

        public DrawingTool Tool
        {
            get { return _tool; }
            set
            {
                _tool = value;
                // Pushes the change into the entity only mid-stroke; otherwise the value waits for
                // DrawStart.
                if (_tool != null && HasEntity)
                    this.UpdateByTool(_tool);
            }
        }

        public DrawingToolContent ToolContent
        {
            get { return _toolContent; }
            set
            {
                _toolContent = value;
                if (_toolContent != null && HasEntity)
                    this.UpdateByToolContent(_toolContent);
            }
        }

        public DrawingThicknessSize ThicknessSize
        {
            get { return _thicknessSize; }
            set
            {
                _thicknessSize = value;
                if (_thicknessSize != null && HasEntity)
                    this.UpdateByThicknessSize(_thicknessSize);
            }
        }

        public bool UseThickness
        {
            get { return _useThickness; }
            set { _useThickness = value; }
        }


        public void DrawStart(Vector2 screenPos)
        {
            var posInDraw = ContentArea.GetPositonInCanvas(screenPos);
            if (!ContentArea.IsInDrawableArea(posInDraw))
                return;

            var inithistory = EntityInit();
            // A subclass may decline to create an entity; then nothing is reported or started.
            if (!HasEntity)
                return;

            if (OnElementDrawed != null && inithistory != null)
                OnElementDrawed(inithistory);

            // Runs after EntityInit because the subclass overrides write into the entity it just
            // created; the tool goes first so any factor it sets is in place when the thickness is
            // applied.
            if (_tool != null)
                UpdateByTool(_tool);
            if (_toolContent != null)
                UpdateByToolContent(_toolContent);
            if (_thicknessSize != null)
                UpdateByThicknessSize(_thicknessSize);

            EntityStart(posInDraw);
        }

        public void DrawMove(Vector2 screenPos)
        {
            if (!HasEntity)
                return;

            var posInDraw = ContentArea.GetPositonInCanvas(screenPos);
            EntityMove(posInDraw);
        }

        public void DrawEnd()
        {
            if (!HasEntity)
                return;

            EntityEnd();
        }

        protected abstract bool HasEntity { get; }
        internal abstract IDrawingHistoryElement EntityInit();
        internal abstract void EntityStart(Vector3 pos);
        internal abstract void EntityMove(Vector3 pos);
        internal abstract void EntityEnd();

        /// <summary>
        /// Falls back lazily to the content area's CanvasItemContainer; DrawingTileDrawer sets it
        /// so child entities go under its group.
        /// </summary>
        public Transform EntityParent
        {
            get
            {
                if (_entityParent == null)
                    _entityParent = this.ContentArea.CanvasItemContainer;
                return _entityParent;
            }
            internal set { _entityParent = value; }
        }

        /// <summary>
        /// Local position given to each new entity; defaults to (0, 0, 1), and tile children get
        /// their grid offset here.
        /// </summary>
        public Vector3 EntityInitPos
        {
            protected get { return _entityInitPos; }
            set { _entityInitPos = value; }
        }
    }
}
