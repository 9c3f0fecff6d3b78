/*
 * Abstract base for one step's recorder. The step type is fixed at construction, StartRecord
 * begins collecting, and EndRecord returns the collected DIYVideoStepData.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TabTale;

namespace Game.DIY.Video
{
	public abstract class DIYVideoStepRecorder : GameView
	{
        protected DIYVideoStepRecorder(DIYStepType stepType)
        {
            StepType = stepType;
        }

        public abstract void StartRecord();
        public abstract DIYVideoStepData EndRecord();

        public DIYStepType StepType { get; private set; }
	}
}
