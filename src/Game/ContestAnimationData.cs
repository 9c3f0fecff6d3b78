using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The contest role's animations. Game: the catwalk, walking between photo poses, which
    /// hold a phone on VIP stages; NPC: a random photo pose; ReadyUI: standing by before the
    /// show. A finished show stands by.
    /// </summary>
    public class ContestAnimationData : ISceneAnimationData
    {
        public enum AnimationType
        {
            Game,
            NPC,
            ReadyUI,
        }

        public enum GameAnimationPhase
        {
            Normal,
            Phone,
            NoPhone,
        }

        /// <summary>
        /// Set on every stage pick and catwalk step, before the data of the show exists.
        /// </summary>
        public static GameAnimationPhase gamePhase { get; set; }

        private readonly AnimationType m_Type;
        private readonly CCAnimationData m_Standby = new CCAnimationData("contest_standby", string.Empty, WrapMode.Loop);
        private readonly CCAnimationData m_Walk = new CCAnimationData("contest_walk", string.Empty, WrapMode.Once);

        /// <summary>
        /// Photo poses without a phone.
        /// </summary>
        private readonly List<CCAnimationData> m_PoseData = new List<CCAnimationData>
        {
            new CCAnimationData("contest_pose01", string.Empty, WrapMode.Once),
            new CCAnimationData("contest_pose02", string.Empty, WrapMode.Once),
            new CCAnimationData("contest_pose03", string.Empty, WrapMode.Once),
            new CCAnimationData("contest_pose04", string.Empty, WrapMode.Once),
        };

        /// <summary>
        /// Selfie poses; the position in this list is the phone prop and camera preset index.
        /// </summary>
        private readonly List<CCAnimationData> m_PhonePoseData = new List<CCAnimationData>
        {
            new CCAnimationData("contest_phone01", string.Empty, WrapMode.Once),
            new CCAnimationData("contest_phone02", string.Empty, WrapMode.Once),
            new CCAnimationData("contest_phone03", string.Empty, WrapMode.Once),
        };

        private bool m_PoseNext;
        private int m_PhoneIndex;

        public ContestAnimationData(AnimationType type)
        {
            m_Type = type;
            loser = new CCAnimationData("contest_loser", string.Empty, WrapMode.Once);
        }

        public CCAnimationData loser { get; private set; }

        public bool isFinish { get; set; }

        public CCAnimationData GetNextAnimData()
        {
            switch (m_Type)
            {
                case AnimationType.NPC:
                    return GetNPCRandomAnimData();
                case AnimationType.ReadyUI:
                    return m_Standby;
            }
            if (isFinish)
            {
                return m_Standby;
            }
            m_PoseNext = !m_PoseNext;
            if (!m_PoseNext)
            {
                return m_Walk;
            }
            if (gamePhase == GameAnimationPhase.Phone)
            {
                CCAnimationData phonePose = m_PhonePoseData[m_PhoneIndex];
                m_PhoneIndex = (m_PhoneIndex + 1) % m_PhonePoseData.Count;
                return phonePose;
            }
            return m_PoseData[Random.Range(0, m_PoseData.Count)];
        }

        public bool isPicPose(CCAnimationData data)
        {
            return data != null && (FindPose(m_PoseData, data.AnimName) != null || GetPhoneIndex(data.AnimName) != -1);
        }

        public int GetPhoneIndex(CCAnimationData data)
        {
            return data != null ? GetPhoneIndex(data.AnimName) : -1;
        }

        public int GetPhoneIndex(string animName)
        {
            return m_PhonePoseData.FindIndex(pose => pose.AnimName == animName);
        }

        public CCAnimationData GetNPCRandomAnimData()
        {
            return m_PoseData[Random.Range(0, m_PoseData.Count)];
        }

        /// <summary>
        /// The pose of that name, so a copy of the player strikes the pose she was shot in; an
        /// unknown name gives a random pose.
        /// </summary>
        public CCAnimationData GetNPCAnimDataByName(string animName)
        {
            return FindPose(m_PoseData, animName) ?? FindPose(m_PhonePoseData, animName) ?? GetNPCRandomAnimData();
        }

        private static CCAnimationData FindPose(List<CCAnimationData> poses, string animName)
        {
            return poses.Find(pose => pose.AnimName == animName);
        }
    }
}
