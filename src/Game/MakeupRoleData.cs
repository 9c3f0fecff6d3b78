/*
 * Process-wide store, reached through the lazily created Instance, of the chosen texture index for
 * Eyebrow and Eyecolor only. Both start at index 0. SetData ignores other categories and
 * ContainsData reports false for them, while GetTextureIndex returns -1 for a category with no
 * entry.
 */
using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    public class MakeupRoleData
    {
        /// <summary>
        /// 键值对形式储存材料部分的数据
        /// </summary>
        private static MakeupRoleData _this;
        /// <summary>
        /// Seeded in the constructor with Eyebrow and Eyecolor at 0, and only those two keys are
        /// ever written.
        /// </summary>
        private Dictionary<TallenorMakeupCategory, int> m_SavaData;

        public MakeupRoleData()
        {
            m_SavaData = new Dictionary<TallenorMakeupCategory, int>();
            m_SavaData.Add(TallenorMakeupCategory.Eyebrow, 0);
            m_SavaData.Add(TallenorMakeupCategory.Eyecolor, 0);
        }

        public static MakeupRoleData Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new MakeupRoleData();
                }
                return _this;
            }
        }

        /// <summary>
        /// Overwrites an existing entry or adds a missing one. Any category other than Eyebrow or
        /// Eyecolor returns without a change.
        /// </summary>
        public void SetData(TallenorMakeupCategory category, int textureIndex)
        {
            if (category != TallenorMakeupCategory.Eyebrow &&
                category != TallenorMakeupCategory.Eyecolor)
                return;

            if (m_SavaData.ContainsKey(category))
            {
                m_SavaData[category] = textureIndex;
            }
            else
            {
                m_SavaData.Add(category, textureIndex);
            }
        }

        public bool ContainsData(TallenorMakeupCategory category, int textureIndex)
        {
            if (category != TallenorMakeupCategory.Eyebrow &&
                category != TallenorMakeupCategory.Eyecolor)
                return false;

            if (!m_SavaData.ContainsKey(category))
                return false;

            // True only when the stored index equals textureIndex. For example, right after
            // construction, Eyebrow with 0 gives true and Eyebrow with 3 gives false.
            return (m_SavaData[category] == textureIndex);
        }

        public void SetData(TallenorMakeupItemData data)
        {
            SetData(data.Category, data.m_Index);
        }

        public bool ContainsData(TallenorMakeupItemData data)
        {
            if (data == null) return false;
            return ContainsData(data.Category, data.m_Index);
        }

        /// <summary>
        /// Returns -1 for a category with no entry, which covers every category except Eyebrow and
        /// Eyecolor.
        /// </summary>
        public int GetTextureIndex(TallenorMakeupCategory category)
        {
            if (!m_SavaData.ContainsKey(category))
                return -1;
            return m_SavaData[category];
        }
    }
}
