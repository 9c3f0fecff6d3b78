/*
 * One row of a leaderboard list: it shows a role's rank, name, avatar and like count, and for the
 * player's own row it adds an editable name with a pen icon and loads the avatar from a file.
 * InitUI finds the child widgets by name in Awake, SetData fills the row and decides whether it
 * belongs to the main role, and UpdateIndex later changes only the rank. Name edits go through an
 * InputField added on demand and end in RoleNameSetSignal, which this row's UpdateMainName also
 * hears.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using Game;
using Game.GLD;
using ZenmeNia;
using System.Collections.Generic;

public class RankItemControl : GameView
{
    private Image itemBg;
    private Image rankIcon;
    private Image roleIcon;
    private Image tips;
    private Image RankNumIcon;


    private Image m_NamePenIcon;

    private Text roleName;
    private Text funsNum;
    private Text rankNumtext;


    private GLDLeaderboardRoleRankData itemData;

    [Inject]
    public GLDControl gldControl { get; set; }

	[Inject]
    public RoleNameSetSignal m_NameSingal{set;get;}

	[Inject]
    public GameGlobalData globalData{set;get;}

    private TallenorUINormalButton m_NameButton;
    private TallenorUINormalButton m_NamePenButton;

    [HideInInspector]
    public bool isMainData;

    private GameUINormalButton videoButton;
    private GameObject videoTip;


    Vector2 mAvatarSmallImageSize = new Vector2(50f,50f);

    protected override void Awake() {
        base.Awake();
        InitUI();
    }
    
    protected override void AddListeners ()
	{
		base.AddListeners ();
		m_NameSingal.AddListener (UpdateMainName);
	}
	
	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
		m_NameSingal.RemoveListener (UpdateMainName);
	}

    //UI初始化
    void InitUI(){
        // Each child must exist under these exact names; a missing one throws at GetComponent.
        // videoTip is the first child of the Video button.
        itemBg        = transform.Find("bg").GetComponent<Image>();
        roleIcon      = transform.Find("roleIcon").GetComponent<Image>();
        tips          = transform.Find("tip").GetComponent<Image>();
        RankNumIcon   = transform.Find("ItemRankImage").GetComponent<Image>();
        roleName      = transform.Find("rolename").GetComponent<Text>();
        funsNum       = transform.Find("fansNum").GetComponent<Text>();
        rankNumtext   = transform.Find("ItemText").GetComponent<Text>();
        videoButton   = transform.Find("Video").GetComponent<GameUINormalButton>();
        videoTip      = videoButton.transform.GetChild(0).gameObject;
    }


    public void SetData(GLDLeaderboardRoleRankData data,int rank){
        itemData = data;


        // This result gates the name button, the background and pen icon below, and the later name
        // handlers.
        isMainData = gldControl.LeaderboardUnit.IsMainRole(data.RoleId);
        m_NameButton = roleName.gameObject.GetComponent<TallenorUINormalButton>();
        if(m_NameButton !=null){
            m_NameButton.enabled = isMainData ;
        }
        

        // Ranks 1 to 3 use a sprite named from the rank, such as rank_2 for 2; rank 4 and above
        // shows the number as text.
        if(rank < 4){
            rankNumtext.gameObject.SetActive(false);
            RankNumIcon.gameObject.SetActive(true);
            string rankName = string.Format("rank_{0}",rank);
            TallenorSprite.SetSprite(RankNumIcon,rankName); 
        }else{
            rankNumtext.gameObject.SetActive(true);
            RankNumIcon.gameObject.SetActive(false);
            rankNumtext.text = rank.ToString(); 
        }

        if(isMainData){
            TallenorSprite.SetSprite(itemBg,"bg_line_focus");
            itemBg.GetComponent<RectTransform>().SetHeight(73);
            SetMainName(globalData.curRoleInfos.name);
			SetSmallAvatarImage(roleIcon);
            
        }else{
            
            tips.gameObject.SetActive(false);
            TallenorSprite.SetSprite(itemBg,"bg_line_normal");
            itemBg.GetComponent<RectTransform>().SetHeight(71);

            
            GLDLeaderboardRoleConfigData confingdata = gldControl.LeaderboardUnit.GetRoleConfigData (data.RoleId);

            roleName.text = confingdata.NickName;
            TallenorSprite.SetSprite(roleIcon,"avatar/"+confingdata.IconAssetPath);
            tips.gameObject.SetActive(false);

            //清理多余的笔icon
            if(m_NamePenIcon != null){
                Destroy(m_NamePenIcon.gameObject);
                m_NamePenIcon = null;
            }
            
        }
    
        // N0 adds group separators and no decimals, so 12345 likes show as 12,345 under an English
        // culture.
        funsNum.text = string.Format("{0:N0}",data.Likes);

    }

    public void UpdateIndex(int rank)
    {
        // Same choice as in SetData, with an extra true passed to SetSprite.
        if (rank < 4)
        {
            rankNumtext.gameObject.SetActive(false);
            RankNumIcon.gameObject.SetActive(true);
            string rankName = string.Format("rank_{0}", rank);
            TallenorSprite.SetSprite(RankNumIcon, rankName, true);
        }
        else
        {
            rankNumtext.gameObject.SetActive(true);
            RankNumIcon.gameObject.SetActive(false);
            rankNumtext.text = rank.ToString();
        }
    }

    void OnProfileButtonClick(){
        TallenorMainController.ShowPopup("Profilepopup", IModalMaskType.Masked);
    }

    //设置主角名字信息
    void SetMainName(string _name){
        if(!isMainData) return ;

		// The text comes from globalData rather than the argument: the stored name once IsNameSet
		// is true, otherwise YOU.
		roleName.text = (globalData.roleMode.IsNameSet) ? globalData.curRoleInfos.name : "YOU";
		// The pen is made once by cloning the tips image, parented to this row, shrunk to 0.6 and
		// given a button keyed rank_set_name.
		if(m_NamePenIcon == null){
			m_NamePenIcon = Instantiate(tips);
			m_NamePenIcon.transform.SetParent(transform);
			TallenorSprite.SetSprite(m_NamePenIcon,"pen",true);
			m_NamePenIcon.transform.localScale = Vector3.one * 0.6f;
			m_NamePenIcon.gameObject.SetActive(true);

			TallenorUINormalButton button = m_NamePenIcon.gameObject.AddComponent<TallenorUINormalButton>();
			button.ButtonKey = "rank_set_name";
			m_NamePenButton = button;
		}

		// The pen sits half the name's preferred width plus 24 to the right of the name's x; a
		// name at x 0 that is 120 wide puts it at 84.
		m_NamePenIcon.transform.SetLocal_X(roleName.transform.localPosition.x);
		m_NamePenIcon.transform.AddLocal_X(roleName.preferredWidth/2 + 24);
    }

    //设置主角名字更新
    void UpdateMainName(string _name){
        // The pen icon is created only on the main row, so this check also keeps the lines below
        // from touching a null icon.
        if(!isMainData) return ;
        roleName.horizontalOverflow = HorizontalWrapMode.Wrap;
        roleName.text = _name;
        m_NamePenIcon.transform.SetLocal_X(roleName.transform.localPosition.x);
		m_NamePenIcon.transform.AddLocal_X(roleName.preferredWidth/2 + 24);
    }

    /// <summary>
    /// Needs SetData on the main row first, since m_NameButton and m_NamePenButton come from there.
    /// The text box strips (You) from the current text, allows 13 characters and draws into
    /// roleName; both buttons stay off while it is open.
    /// </summary>
    public void SetNameEdit(){
        string _name = roleName.text;
        _name = _name.Replace("(You)",string.Empty);
        InputField input = m_NameButton.gameObject.AddComponent<InputField>();
        input.characterLimit = 13;
        input.textComponent = roleName;
        input.text = _name;
        input.ActivateInputField();

        input.onEndEdit.AddListener(OnSubmitName);
        input.onValueChanged.AddListener(OnNameValueChanged);
        m_NameButton.enabled = false;
        m_NamePenButton.enabled = false;
    }

    void OnSubmitName(string text)
    {
        // An empty entry dispatches the stored nickname so the row shows it again.
        if (string.IsNullOrEmpty(text))
        {
            m_NameSingal.Dispatch(gldControl.LeaderboardUnit.MainRoleNickName);
            return;
        }
        // A non-empty name removes the InputField, stores the nickname and dispatches it, which
        // reaches UpdateMainName on this row and ChangeName in ProfilePopup.
        TallenorLoad.RemoveComponent<InputField>(m_NameButton.gameObject);
        gldControl.LeaderboardUnit.MainRoleNickName = text;
        m_NameSingal.Dispatch(text);
        m_NameButton.enabled = true;
        m_NamePenButton.enabled = true;
        m_NamePenIcon.transform.SetLocal_X(roleName.transform.localPosition.x);
        m_NamePenIcon.transform.AddLocal_X(roleName.preferredWidth / 2 + 24);
    }

    void OnNameValueChanged(string text)
    {
        m_NamePenIcon.transform.SetLocal_X(roleName.transform.localPosition.x);
        m_NamePenIcon.transform.AddLocal_X(roleName.preferredWidth / 2 + 24);
    }

    public void SetSmallAvatarImage(Image pImage = null)
	{
		// The avatar is read from a file named characterAvatarImageSamll under globalData's
		// persistent path.
		string photoPath = globalData.GetTexturePersistentDataPath("characterAvatarImageSamll");
		StartCoroutine(ProcessDownloadImage(photoPath,
			ProcessAvatarImageDownload,pImage, mAvatarSmallImageSize));
	}
	
	void ProcessAvatarImageDownload(Texture2D pTex,Image pImage, Vector2 pSize)
	{
		// A null target falls back to roleIcon; if that is null too, nothing is set.
		if(pImage == null)
		{
			pImage = roleIcon;
		}
		
		
		if(pImage == null)
		{
			return;
		}
		pImage.sprite = Sprite.Create(pTex, new Rect(0, 0, 
			pTex.width, pTex.height),Vector2.one*0.5f);

		pImage.GetComponent<RectTransform>().SetSize(pSize);
	}
	
	public IEnumerator ProcessDownloadImage(string pImagePath,
		System.Action<Texture2D,Image,Vector2> pImageCallBack,Image pImage,Vector2 pSize)
	{
        string pHeaderPath = Application.platform == RuntimePlatform.Android ? "file://" : "file://";
		pImagePath = pHeaderPath + pImagePath;

		Texture2D pPreViewTexture = null;
		using ( WWW www = new WWW( pImagePath ) )
		{
			yield return www;
			if( !string.IsNullOrEmpty( www.error ) )
			{
				Debug.LogError( www.error );
				pPreViewTexture = null;
			}else{
				pPreViewTexture =www.textureNonReadable;
			}
		}
		// On an error the callback is skipped and the image keeps whatever sprite it had.
		if( (pPreViewTexture != null)  )
		{
			pImageCallBack.Invoke( pPreViewTexture ,pImage,pSize);
		}
	}
	
}
