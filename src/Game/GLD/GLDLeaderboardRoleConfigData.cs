/*
 * Role display config: adds a nickname and an icon Resources path to the inherited RoleId.
 */
namespace Game.GLD
{
    /// <summary>
    /// 排行榜角色配置数据
    /// </summary>
    public class GLDLeaderboardRoleConfigData : GLDLeaderboardBaseData
    {
        public string NickName;
        public string IconAssetPath;

        public override string ToString()
        {
            // RoleId is not included in this text.
            return string.Format("NickName: {0}, IconAssetPath: {1}", NickName, IconAssetPath);
        }
    }
}
