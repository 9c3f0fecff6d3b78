/*
 * Carries a vote place and its likes, which the debug displayer prints.
 */
using UnityEngine;

namespace Game.GLD
{
    public class GLDVoteResultData
    {
        public GLDVotePlace Place;
        public int Likes;
    }
}
