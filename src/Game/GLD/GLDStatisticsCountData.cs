/*
 * Pairs one statistics count type with its current count.
 */
namespace Game.GLD
{
    public class GLDStatisticsCountData
    {
        public GLDStatisticsCountType CountType;
        public int Count;
    }
}
