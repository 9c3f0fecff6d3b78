/*
 * Runs the salon's step-by-step flow: scissors, shampoo, shower, dryer and curler, then the
 * styling view. Start resets the shared salon data, builds a table of category panels and plays
 * the scissors step. From then on, each next-step signal moves the flow one category forward. Each
 * move slides this view off screen with an input mask shown, swaps the visible tool panel, and
 * slides back in to restart the finger guide. The Skip button jumps straight to the styling view,
 * once only.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine.UI;
using Game;

public class HairSalonAllItemView : GameView {
    public HairSalonUIControl m_RightUIControl;
    [SerializeField]
    private GameObject m_Mask;
    [SerializeField]
    private HairSalonRoleControl m_RoleControl;
    [SerializeField]
    private HairsalonGuideControl m_GuideControl;
    [SerializeField]
    private Image m_SkipButton;
    /// <summary>
    /// Stays None until the first next-step signal; Start plays Scissors without setting it.
    /// </summary>
    private HairsalonCategory m_CurStep = HairsalonCategory.None;
    /// <summary>
    /// Maps each category to the one child panel that is shown during that step.
    /// </summary>
    private Dictionary<HairsalonCategory, GameObject> m_CategoryDict;
    public int stepCount;
    private bool isSkiped;
    private float exitTime = 0.5f;

    [Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }
    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }
    [Inject]
    public TallenorUIButtonClickSignal ButtonClickSignal { get; set; }

    protected override void AddListeners() {
        base.AddListeners();
        toNextStepSignal.AddListener(toNextStepHandler);
        completePsSignal.AddListener(playCompletePSHandler);
        ButtonClickSignal.AddListener(OnButtonClick);
    }

    protected override void RemoveListeners() {
        base.RemoveListeners();
        toNextStepSignal.RemoveListener(toNextStepHandler);
        completePsSignal.RemoveListener(playCompletePSHandler);
        ButtonClickSignal.RemoveListener(OnButtonClick);
    }

    /// <summary>
    /// Order matters here: the category table must exist before PlayCategory, whose tween callback
    /// reads it.
    /// </summary>
    protected override void Start() {
        base.Start();
        HairSalonData.Instance.Init();
        InitCategoryDict();
        PlayCategory(HairsalonCategory.Scissors);
        // Passing true also reaches inactive children, so panels that are hidden for later steps
        // still get the guide.
        HairSalonBaseItem[] itemList = GetComponentsInChildren<HairSalonBaseItem>(true);
        foreach (HairSalonBaseItem item in itemList) {
            item.SetGuide(m_GuideControl);
        }
    }

    private void OnButtonClick(TallenorUINormalButton button) {
        switch (button.ButtonKey) {
        case "Skip":
            SkipToHairStyle();
            break;
        default:
            break;
        }
    }
    /// <summary>
    /// Inactive tagged children are included. When two tags share a category, the first one found
    /// is kept and later ones are skipped.
    /// </summary>
    private void InitCategoryDict() {
        m_CategoryDict = new Dictionary<HairsalonCategory, GameObject>();
        HairsalonCategoryTag[] itemList = GetComponentsInChildren<HairsalonCategoryTag>(true);
        foreach (HairsalonCategoryTag item in itemList) {
            if (m_CategoryDict.ContainsKey(item.category)) {
                continue;
            }
            m_CategoryDict.Add(item.category, item.gameObject);
        }
    }

    /// <summary>
    /// Categories with no tagged panel are ignored, so steps such as ShowRight toggle nothing.
    /// </summary>
    private void SetCategoryActive(HairsalonCategory category, bool active) {
        if (!m_CategoryDict.ContainsKey(category)) {
            return;
        }
        m_CategoryDict[category].SetActive(active);
    }

    /// <summary>
    /// Records the category as finished in the shared salon data before playing the role's particle
    /// and sound effect.
    /// </summary>
    private void playCompletePSHandler(HairsalonCategory category) {
        HairSalonData.Instance.AddFinishedCategory(category);
        m_RoleControl.PlayFinishedEffect();
    }

    /// <summary>
    /// Gets the step, next step.
    /// </summary>
    /// <returns>The step.</returns>
    /// <param name="category">Step.</param>
    private HairsalonCategory GetNextStep(HairsalonCategory category) {
        switch (category) {
        case HairsalonCategory.Scissors:
            return HairsalonCategory.Shampoo;
        case HairsalonCategory.Shampoo:
            return HairsalonCategory.Shower;
        case HairsalonCategory.Shower:
            return HairsalonCategory.Direr;
        case HairsalonCategory.Direr:
            return HairsalonCategory.Curler;
        case HairsalonCategory.Curler:
            return HairsalonCategory.ShowRight;
        default:
            return HairsalonCategory.None;
        }
    }
    /// <summary>
    /// A repeated signal for a step already advanced to is dropped, so the finish effects are not
    /// run twice. For example, two Shampoo signals both map to Shower, and the second finds
    /// m_CurStep already Shower. A ShowRight signal maps to None, so it only runs the finish logic.
    /// </summary>
    private void toNextStepHandler(HairsalonCategory category) {
        HairsalonCategory nextCategory = GetNextStep(category);
        if (m_CurStep == nextCategory) {
            return;
        }
        OnCategoryFinished(category);
        m_CurStep = nextCategory;
        PlayCategory(nextCategory);
    }

    /// <summary>
    /// Finishing Shampoo creates the moving water that the dryer step's blow animation and the
    /// water clearing rely on.
    /// </summary>
    private void OnCategoryFinished(HairsalonCategory category) {
        if (category == HairsalonCategory.Shampoo) {
            m_RoleControl.AddMoveWater();
        } else if (category == HairsalonCategory.Scissors) {
            m_SkipButton.gameObject.SetActive(false);
            m_RoleControl.Role.Animation.Play("salon_standby_01");
            m_RoleControl.Role.Animation.SetAutoSwithEnable(false);
        } else if (category == HairsalonCategory.Direr) {
            m_SkipButton.gameObject.SetActive(false);
            m_RoleControl.Role.Animation.Play("salon_standby");
            m_RoleControl.Role.Animation.SetAutoSwithEnable(true);
        }
        if (category != HairsalonCategory.None && category != HairsalonCategory.ShowRight) {
            Debug.Log("HairSalon流程：这一步要干什么？");
        }
    }
    /// <summary>
    /// The view moves in two tweens of exitTime (0.5 s) each: down to local Y -300 with easeInBack,
    /// then back up to -6 with easeOutBack. The mask stays up across both moves and the guide
    /// starts only once the view has returned.
    /// </summary>
    private void PlayCategory(HairsalonCategory category) {
        if (category == HairsalonCategory.None) {
            return;
        }

        // The old step's finger guide is stopped at once, before the view leaves the screen.
        m_GuideControl.StopGuide();
        m_Mask.gameObject.SetActive(true);
        LeanTween.moveLocalY(gameObject, -300, exitTime).setEase(LeanTweenType.easeInBack).onComplete = () => {
            // Each step hides the previous step's panel and shows its own; the order here matches
            // GetNextStep.
            switch (category) {
            case HairsalonCategory.Scissors:
                SetCategoryActive(HairsalonCategory.Scissors, true);
                break;
            case HairsalonCategory.Shampoo:
                SetCategoryActive(HairsalonCategory.Scissors, false);
                SetCategoryActive(HairsalonCategory.Shampoo, true);
                break;
            case HairsalonCategory.Shower:
                SetCategoryActive(HairsalonCategory.Shampoo, false);
                SetCategoryActive(HairsalonCategory.Shower, true);
                break;
            case HairsalonCategory.Direr:
                SetCategoryActive(HairsalonCategory.Shower, false);
                SetCategoryActive(HairsalonCategory.Direr, true);
                break;
            case HairsalonCategory.Curler:
                SetCategoryActive(HairsalonCategory.Direr, false);
                SetCategoryActive(HairsalonCategory.Curler, true);
                break;
            }
            // ShowRight does not slide back in; the view stays off screen and the styling view
            // takes over.
            if (category == HairsalonCategory.ShowRight) {
                ShowMidRect();
                m_Mask.gameObject.SetActive(false);
            } else {
                LeanTween.moveLocalY(gameObject, -6, exitTime)
                    .setEase(LeanTweenType.easeOutBack).onComplete = () => {
                        m_Mask.gameObject.SetActive(false);
                        m_GuideControl.PlayGuide(category);
                    };
            }
        };
    }

    /// <summary>
    /// Puts on hair index 0 and marks the hair as changed, so ResetHair saves it. It also switches
    /// from the fake salon hair to the real dress hair and moves the main camera to x 0.099 over
    /// 0.5 s.
    /// </summary>
    private void ShowMidRect() {
        m_RoleControl.SetHair(0, true);

        m_RightUIControl.Show();
        m_RoleControl.RemoveMoveHair();
        LeanTween.moveLocalX(Camera.main.gameObject, 0.099f, 0.5f);
        m_RoleControl.Role.Animation.SetAutoSwithEnable(true);
    }

    /// <summary>
    /// isSkiped makes this a one-time call. m_CurStep is not changed here.
    /// </summary>
    public void SkipToHairStyle() {
        if (isSkiped) {
            return;
        }
        isSkiped = true;
        ShowMidRect();
        m_GuideControl.StopGuide();
        LeanTween.moveLocalY(gameObject, -300, exitTime).setEase(LeanTweenType.easeOutBack).onComplete = () => {
            m_Mask.gameObject.SetActive(false);
        };
        m_RoleControl.RemoveMoveHair();
        // Turns the role to a Y rotation of 168 degrees over 0.8 s while the view slides away.
        LeanTween.rotateLocal(m_RoleControl.Role.gameObject, new Vector3(0, 168, 0), 0.8f);

    }
}
