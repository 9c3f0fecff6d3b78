/*
 * Pressing P plays the clip named m_AniName on the object's legacy Animation component, using the
 * wrap mode set in the inspector; with no Animation component found at Start, key presses do
 * nothing.
 */
using UnityEngine;

    public class CCAnimationTest : MonoBehaviour 
    {
		[SerializeField]
        private string m_AniName;
		Animation m_Animation;
        [SerializeField]
        private WrapMode warpmode = WrapMode.Once;
		// Use this for initialization
		void Start () 
        {
			m_Animation = GetComponent<Animation>();
		}
		
		// Update is called once per frame
		void Update () 
        {
			if( Input.GetKeyDown(KeyCode.P)  && m_Animation != null)
            {
				// The wrap mode is applied on every press before Play, so changes made in the
				// inspector at runtime take effect on the next press.
				m_Animation.wrapMode = warpmode;
                 m_Animation.Play( m_AniName );
            }
            
		}
    }
