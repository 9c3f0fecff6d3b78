/*
 * Declares the popup's signals for switching the current video, showing its status (true marks a
 * new video), adding a comment area and posting the current video.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace Game.DIY.Video
{
    public class DIYVideoUISwitchCurrVideoSignal : Signal<DIYVideoData>
    {
    }
    
    public class DIYVideoUIShowVideoStatusSignal : Signal<bool>  // isNewVideo
    {
    }
    
    public class DIYVideoUIAddCommentAreaSignal : Signal<DIYVideoCommentData>
    {
    }
    
    public class DIYVideoUIPostCurrVideoSignal : Signal
    {
    }
}
