/*
 * Supplies the next animation clip for the face scene. In normal mode it alternates the standby
 * clip with the first pose clip. While switched off through SetEnableSwitch(false) it returns only
 * standby.
 */
using System.Collections.Generic;
using UnityEngine;

public class MakeupAnimationData : ISceneAnimationData
{
    private CCAnimationData m_StandbyData;
    private List<CCAnimationData> m_PoseData;
    bool back = false;
    int PlaysNum = 1;
    public MakeupAnimationData()
    {
        m_StandbyData = new CCAnimationData("girl_face_standby", string.Empty, WrapMode.Once);
        m_PoseData = new List<CCAnimationData>()
        {
            new CCAnimationData("girl_face_nod","voice/face_expression01",WrapMode.Once),
            new CCAnimationData("girl_face_sing","voice/player@face_sing",WrapMode.Once),
            new CCAnimationData("girl_face_look","voice/face_happylook",WrapMode.Once),
        };
    }

    /// <summary>
    /// PlaysNum starts at 1. The first call drops it to 0 and returns standby, and the next call
    /// resets it to 1 and returns the first pose. The result is standby, pose, standby, pose, and
    /// so on.
    /// </summary>
    public CCAnimationData GetNextAnimData()
    {
        if (back)
        {
            return m_StandbyData;
        }
        if (PlaysNum > 0)
        {
            PlaysNum--;
            return m_StandbyData;
        }

          

         if (PlaysNum <= 0)
        {
            PlaysNum = 1;
            return m_PoseData[0];
        }
       

        return m_StandbyData;
    }

    public void SetEnableSwitch(bool OnOff)
    {
        back = !OnOff;
    }
}
