/*
 * Shared base that gives role config and rank entries a RoleId key.
 */
namespace Game.GLD
{
    /// <summary>
    /// 排行榜角色数据
    /// </summary>
    public abstract class GLDLeaderboardBaseData
    {
        public string RoleId;
    }
}
