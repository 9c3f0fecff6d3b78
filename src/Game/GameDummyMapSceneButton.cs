/*
 * Button that enters one configured scene. On register it takes the serialized Button or, if that
 * is unset, one on the same object. It hooks the click to TallenorMainController.EnterScene and
 * labels a child Text with the scene id.
 */
using ZenmeNia;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class GameDummyMapSceneButton : GameView
    {
        [SerializeField]
        private Button _button;

        [SerializeField]
        private TallenorSceneID _sceneId;

        [Inject]
        public TallenorSceneModuleBase sceneModule
        {
            get;
            set;
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            if (_button != null)
            {
                _button.onClick.AddListener(OnSceneButtonClicked);
            }

            // GetComponentInChildren also searches this object; the label is the enum name, e.g.
            // TallenorSceneID.Contest shows "Contest".
            var text = GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = _sceneId.ToString();
            }
        }

        public void OnSceneButtonClicked()
        {
            TallenorMainController.EnterScene(_sceneId);
        }
    }
}
