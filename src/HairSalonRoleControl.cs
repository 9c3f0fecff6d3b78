/*
 * Controls the salon character's hair and head setup. InitCharacter must run first, because it
 * caches the role. It records the current hair, hides it behind a fake salon hair on the head
 * bone, adds head and body colliders and a particle effect. Steps then change the hair model, its
 * color, and its water and blow animations. ResetHair undoes the scene setup and, when the hair
 * was changed, saves its texture and id. The static LoadHair later reapplies that saved texture to
 * a role wearing the same hair id.
 */
using UnityEngine;
using TabTale;
using ZenmeNia;
using System.Collections.Generic;
using System.IO;
using Game;
public class HairSalonRoleControl : GameView {

	private HairMoveAnimationControl m_MoveHair;
	private HairMoveAnimationControl m_MoveWater;
	private HairSalonDyeWaterHideControl m_DropWater;
	private ParticleSystem m_HairParticle;

    private GameObject m_FakeHair;//这个是界面上一直摆着的假的头发(防止有头部aniamtion)
	[SerializeField]
	private Transform m_HairRoot;
	[HideInInspector]
	public List<string> cutHairList; //已经完成的剪发名单
	[HideInInspector]
	public List<string> curlyAnimList; //已经完成的吹风机效果
	private SkinnedMeshRenderer m_HairRenderer;
	private Texture m_OriginTexture;
	private string shape_id;
	/// <summary>
	/// Set by any hair or color change. ResetHair saves the hair only when this is true.
	/// </summary>
	public bool hair_updated = false;
	private MeshCollider m_HeadCollider;
	private MeshCollider m_BodyCollider;
	/// <summary>
	/// Holds the baked head mesh that the head collider uses; it is destroyed in OnDisable.
	/// </summary>
	private Mesh tempMesh;
	[SerializeField]
	private ParticleSystem m_PaintHairParticle;
	[HideInInspector]
	public Animation hairAnim;
	[Inject]
	public TallenorRoleControl m_RoleControl { get; set; }
	[Inject]
	public ShapingRoleData shapingRoleData { get; set; }
    [Inject]
    public GameGlobalData gameGlobalData { get; set; }
	[Inject]
	public HairSalonSwitchAnimationSignal switchAnimation { get; set; }
	[Inject]
	public GameGlobalData globalData { get; set; }

	public HairSalonDyeWaterHideControl HeadWater {
		get { return m_DropWater; }
	}

	public SkinnedMeshRenderer HairRenderer {
		get { return m_HairRenderer; }
	}

	public TallenorRoleEntity Role {
		get { return m_Role; }
	}



	private TallenorRoleEntity m_Role;

	public MeshCollider HeadCollider {
		get { return m_HeadCollider; }
	}

	public MeshCollider BodyCollider {
		get { return m_BodyCollider; }
	}

	protected override void AddListeners() {
		base.AddListeners();
		switchAnimation.AddListener (ControlPlayHairAnimation);
	}
	protected override void RemoveListeners() {
		base.RemoveListeners();
		switchAnimation.RemoveListener (ControlPlayHairAnimation);
	}

	protected override void Start () {
		base.Start ();
        cutHairList = new List<string>();
        curlyAnimList = new List<string>();
    }

	/// <summary>
	/// Takes the first "hair" dress id as the starting shape, so the role must wear at least one
	/// hair item.
	/// </summary>
	public void InitCharacter() {
		m_Role = m_RoleControl.CurRole;
		m_Role.gameObject.SetActive(true);
		m_Role.Animation.SetCrossEnable(true);
		m_Role.Animation.SetAnimationData(new HairSalonAnimationData());
		m_Role.Animation.SetAnimatorController("hairsalon_animator");
        m_Role.Animation.SetAutoSwithEnable(true);
        m_Role.Animation.Play("salon_standby");
		List<string> shapeIds = m_Role.Dress.GetDressIdsByCategory("hair");
		shape_id = shapeIds[0];

	

		TallenorDressItemModelSet itemModelSet = m_Role.Dress.GetDressItem (shape_id);
		m_OriginTexture = itemModelSet.ItemRenderers [0].material.GetTexture ("_MainTex");
		m_Role.Dress.SetDressItemsActiveByCategory("hair", false);
		AddFakeHair();

        m_Role.Dress.SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer.Head_Glasses, false);
		m_HairParticle = TallenorLoad.Instantiate<ParticleSystem>("hairParticle", m_Role.Body.GetBone(TallenorRoleBoneID.Head), TallenorLoad.TransStayOption.Non);
		SkinnedMeshRenderer headMesh = m_Role.Body.GetRenderer (TallenorRoleRendererID.Head);
		m_HeadCollider = headMesh.gameObject.AddComponent<MeshCollider>();
		// The head collider comes from the skinned mesh baked at 0.09 s into salon_standby, so it
		// matches that pose and not the bind pose. The body collider uses the shared mesh as it
		// is.
		m_Role.Animation.animator.Sample(0.09f, "salon_standby", true);
		tempMesh = new Mesh();
		headMesh.BakeMesh(tempMesh);
		m_HeadCollider.sharedMesh = tempMesh;
	
		SkinnedMeshRenderer bodyMesh = m_Role.Body.GetRenderer (TallenorRoleRendererID.Body);
		m_BodyCollider = bodyMesh.gameObject.AddComponent<MeshCollider>();
		m_BodyCollider.sharedMesh = bodyMesh.sharedMesh;
	}

	/// <summary>
	/// Called both when moving to the styling view and from ResetHair.
	/// </summary>
	public void RemoveMoveHair() {
		if (m_FakeHair != null) {
			m_FakeHair.gameObject.SetActive (false);
		}
		m_Role.Dress.SetDressItemsActiveByCategory ("hair", true);
	}

	/// <summary>
	/// Adds the move water.
	/// </summary>
	public void AddMoveWater() {
		// The water is parented under m_HairRoot. HeadWater and the water part of
		// PlayBlowAnimation stay null until this runs.
		GameObject go = TallenorLoad.Instantiate ("moveDropWater", m_HairRoot, TallenorLoad.TransStayOption.Local);
		m_MoveWater = go.GetComponentInChildren<HairMoveAnimationControl>();
		m_DropWater = go.GetComponentInChildren<HairSalonDyeWaterHideControl> ();

	}

	/// <summary>
	/// Starts or ends the wave motion on both the water and the fake hair, so AddMoveWater and
	/// AddFakeHair must both have run first.
	/// </summary>
	public void PlayBlowAnimation(HailsalonAnimationType type) {
		switch (type) {
		case HailsalonAnimationType.Start:
			m_MoveWater.beginStart ();
			m_MoveHair.beginStart ();
			break;
		case HailsalonAnimationType.End:
			m_MoveWater.beginEnd ();
			m_MoveHair.beginEnd ();
			break;
		}
	}

	/// <summary>
	/// Simulate(0) rewinds the particle system so that each call replays it from the start.
	/// </summary>
	public void PlayFinishedEffect() {
		m_HairParticle.Simulate (0f);
		m_HairParticle.Play ();
		TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07, false);
	}
	/// <summary>
	/// Sets the hair.
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetHair(int index, bool updateKey = true) {
		// The index is formatted to three digits, so 7 becomes "girl_hair_007". The current hair
		// list is removed only when its first id equals the new one, and then the new item is
		// added. The load callback caches the renderer and sets the alpha of _Hue to zero.
		m_Role.Dress.SetDressItemsActiveByCategory ("hair", true);
		string hairId = string.Format ("girl_hair_{0:D3}", index);
		shape_id = hairId;
		List<string> hairIdsList = m_Role.Dress.GetDressIdsByCategory ("hair");
		if (hairIdsList [0].Equals (hairId)) {
			m_Role.Dress.RemoveDressItem (hairIdsList, null);
		}
		m_Role.Dress.AddDressItem (hairId, (TallenorDressItemModelSet modelSet) => {
			this.m_HairRenderer = modelSet.ItemRenderers[0];
			Color temp = m_HairRenderer.material.GetColor("_Hue");
			temp.a = 0f;
			m_HairRenderer.material.SetColor("_Hue", temp);
		});
		if (updateKey) {
			hair_updated = true;
		}
	}

	/// <summary>
	/// Adds the given hair item and only caches its renderer; the _Hue change and the update flag
	/// are left alone.
	/// </summary>
	private void SetHair(string id) {
		m_Role.Dress.AddDressItem (id, modelSet => {
			m_HairRenderer = modelSet.ItemRenderers[0];
		});
	}

	/// <summary>
	/// Needs m_HairRenderer, which is set by the SetHair callback, to exist first.
	/// </summary>
	public void SetHairColor(int index) {
		Color color = HairSalonData.Instance.GetChangeColorByIndex (index);
		m_HairRenderer.material.SetColor ("_Color", color);
		hair_updated = true;
	}

	public void SetHairUpdatred() {
		hair_updated = true;
	}

	/// <summary>
	/// Undoes InitCharacter: it restores the real hair and the glasses, and destroys the particle
	/// and both colliders. Saving needs m_HairRenderer whenever hair_updated is true.
	/// </summary>
	public void ResetHair() {
		RemoveMoveHair();
		Debug.LogError("已经重置了头发-------->");
		if (m_HairParticle != null) {
			GameObject.Destroy (m_HairParticle.gameObject);
		}
		m_Role.Dress.SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer.Head_Glasses, true);
		if (m_HeadCollider != null) {
			GameObject.Destroy (m_HeadCollider);
		}
		if (m_BodyCollider != null) {
			GameObject.Destroy (m_BodyCollider);
		}
		if (hair_updated) {
			SaveHair (m_HairRenderer.material, shape_id);
		}
		m_Role.Dress.SetDressItemsActiveByCategory ("hair", true);
	}

	/// <summary>
	/// Saves the main texture of the first renderer of the role's first hair item, along with that
	/// item's id. Returns early when there is no hair item or no renderer.
	/// </summary>
	public static void SaveHair(TallenorRoleEntity role) {
		List<TallenorDressItemModelSet> hairDressModelSetList = role.Dress.GetDressItemsByCategory ("hair");
		if (hairDressModelSetList.Count == 0) {
			return;
		}
		TallenorDressItemModelSet itemModelSet = hairDressModelSetList [0];
		if (itemModelSet.ItemRenderers.Count == 0) {
			return;
		}
		Renderer renderer = itemModelSet.ItemRenderers [0];
		SaveHair (renderer.material, itemModelSet.ItemHolder.id);
	}

	/// <summary>
	/// The texture goes to a file under the persistent data path and the hair id goes to
	/// PlayerPrefs. LoadHair checks both.
	/// </summary>
	public static void SaveHair(Material mat, string hair_id) {

		Texture2D texture = mat.GetTexture("_MainTex") as Texture2D;
        CCShot.SaveTextureToPersistentDataPath(texture, "hairsalon_hair");
        PlayerPrefs.SetString ("hairsalon_hair_id", hair_id);
	}

	/// <summary>
	/// Does nothing unless the role's first hair id matches the saved one and the texture file
	/// exists. LoadImage replaces the placeholder 512x512 size with the size of the stored image.
	/// </summary>
	public static void LoadHair(TallenorRoleEntity role) {
		string har_id = role.Dress.GetDressIdsByCategory ("hair") [0];
		string saved_hair_id = PlayerPrefs.GetString ("hairsalon_hair_id");
		if (har_id != saved_hair_id) {
			return;
		}
		TallenorDressItemModelSet hairDressItem = role.Dress.GetDressItem (har_id);
		Material mat = hairDressItem.ItemRenderers [0].material;
		string path = CCShot.GetTexturePersistentDataPath("hairsalon_hair");
		if (!File.Exists (path)) {
			return;
		}
		byte[] data = File.ReadAllBytes (path);
		Texture2D texture = new Texture2D (512, 512);
		texture.LoadImage(data);
		mat.SetTexture ("_MainTex", texture);
	}
	/// <summary>
	/// 设置pose动画是否可用
	/// </summary>
	/// <param name="enable"></param>
	public void SetPoseEnable(bool enable) {
		// Expects the scene animation data set by InitCharacter.
		HairSalonAnimationData animData = m_Role.Animation.SceneAnimData as HairSalonAnimationData;
		animData.SetPoseEnable(enable);
	}

	/// <summary>
	/// Always applies the auto-switch setting. Salon_Standby01 always plays; any other clip is
	/// skipped while Look or Mirror01 is playing, so those two are not interrupted.
	/// </summary>
	private void ControlPlayHairAnimation(CCAnimationData animationD, bool autoSwitch) {
		m_RoleControl.CurRole.Animation.SetAutoSwithEnable (autoSwitch);
		if(animationD==HairSalonData.Instance.CA_Salon_Standby01)
		{
			m_RoleControl.CurRole.Animation.Play(animationD);
		}
		else
		{
			if (m_RoleControl.CurRole.Animation.CurrAnimData != HairSalonData.Instance.CA_Salon_Look && m_RoleControl.CurRole.Animation.CurrAnimData != HairSalonData.Instance.CA_Salon_Mirror01)
			{
				m_RoleControl.CurRole.Animation.Play(animationD);
			}
		}



	}

	/// <summary>
	/// Recolors the particle material, then stops and rewinds it, so that each call plays from the
	/// start in the new color.
	/// </summary>
	public void PlayPaintHairEffect(Color color) {
		m_PaintHairParticle.GetComponent<ParticleSystemRenderer> ().material.SetColor ("_TintColor", color);
		m_PaintHairParticle.Stop ();
		m_PaintHairParticle.Simulate (0f);
		m_PaintHairParticle.Play ();
	}

	void OnDisable() {
		Destroy (tempMesh);
	}

	public void DestroyFakeHair()
    {
        if (m_FakeHair != null)
        {
            GameObject.Destroy(m_FakeHair);
        }
    }

	/// <summary>
	/// Renderers whose names contain "hair_stick_0" keep their own material; all the others get the
	/// paint material for the current role's hair color index.
	/// </summary>
	public void AddFakeHair() {
		Transform headBone = m_Role.Dress.GetBone ("Bip001 Head");
		m_FakeHair = TallenorLoad.Instantiate ("hairforsalon", headBone, TallenorLoad.TransStayOption.Local);
		List<Renderer> list = new List<Renderer>(m_FakeHair.GetComponentsInChildren<Renderer>());
		list.ForEach(pMesh => {
			if(!pMesh.gameObject.name.Contains("hair_stick_0")) {
				HairColorData.Instance.SetHairMaterial(pMesh, HairColorData.Instance.GetPaintData(globalData.curRoleInfos.hairColorIndex));
			}
		});

		m_MoveHair = m_FakeHair.GetComponent<HairMoveAnimationControl> ();
		hairAnim = m_FakeHair.GetComponent<Animation> ();
	}
}
