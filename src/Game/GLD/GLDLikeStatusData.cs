/*
 * Holds the generated like, dislike and view counts for one video.
 */
namespace Game.GLD
{
    public class GLDLikeStatusData
    {
        public int Likes;
        public int Dislikes;
        public int Views;
    }
}
