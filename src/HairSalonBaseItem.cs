/*
 * Base class for the salon drag tools. On Start it caches the current role from the injected role
 * control. It also holds the drag switch, the finished flag and the guide control that subclasses
 * read and set.
 */
using UnityEngine;
using ZenmeNia;

public class HairSalonBaseItem : TallenorUIDragButton
{
    [Inject]
    public TallenorRoleControl roleControl { get; set; }

	[SerializeField]
	protected bool m_EnableDrag = true;

	public RectTransform Trigger;

	protected float dragRoatationZ = 0;
	protected bool m_Finished = false;

	protected TallenorRoleEntity m_Role;
	protected HairsalonGuideControl m_GuideControl;

    protected override void Start()
    {
        base.Start();

		// m_Role is only filled here, so subclass code that uses it must run after base.Start.
		m_Role = roleControl.CurRole;
    }

	/// <summary>
	/// 开始拖拽
	/// </summary>
	public bool enableDrag
	{
		get
		{
			return m_EnableDrag;
		}
		set
		{
			m_EnableDrag = value;
		}
	}

	/// <summary>
	/// 引导
	/// </summary>
	/// <param name="guide">Guide.</param>
	public void SetGuide(HairsalonGuideControl guide)
	{
		m_GuideControl = guide;
	}
}
