/*
 * Signal types linking DIYVideoRecorder and the step recorders. The generic argument is the
 * payload listeners receive: a DIYStepType to start a step, nothing to end one, and tick data for
 * each step kind.
 */
using strange.extensions.signal.impl;

namespace Game.DIY.Video
{
    public class DIYVideoStartStepRecordSignal : Signal<DIYStepType>{}
    public class DIYVideoEndStepRecordSignal : Signal{}
    public class DIYVideoRecordCutTickSignal : Signal<DIYVideoCutTickData>{}
    public class DIYVideoRecordPatternTickSignal : Signal<DIYVideoPatternTickData>{}
    public class DIYVideoRecordPaintTickSignal : Signal<DIYVideoPaintTickData>{}
    public class DIYVideoRecordDecorationTickSignal : Signal<DIYVideoDecorationTickData>{}
}
