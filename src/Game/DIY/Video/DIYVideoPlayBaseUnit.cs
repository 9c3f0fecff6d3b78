/*
 * Base types for the units a DIYVideoPlayer runs in sequence. The non-generic class keeps the
 * owner and the unit type and sends two notices back. The will-end notice lets the owner prepare
 * the next unit early, and the end notice lets it play that unit. The generic class walks its own
 * data list with a cursor: PrepareNext takes the next item and prepares it, and PlayNext plays the
 * item last prepared.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace Game.DIY.Video
{
	public abstract class DIYVideoPlayBaseUnit : GameView
    {
        protected DIYVideoPlayBaseUnit(DIYVideoUnitType unitType)
        {
            UnitType = unitType;
        }

        public DIYVideoUnitType UnitType { get; private set; }

        #region Core

        protected DIYVideoPlayer Owner { get; private set; }

        public DIYVideoContentData ContentData
        {
            get { return Owner.ContentData; }
        }

        public Camera SceneCamera
        {
            get { return Owner.SceneCamera; }
        }

        public virtual void Init(DIYVideoPlayer owner)
        {
            Owner = owner;
        }

        public abstract void PrepareNext();

        public abstract void PlayNext();

        protected void OnUnitPlayWillEnd()
        {
            Owner.OnUnitWillEnd(UnitType);
        }

        protected void OnUnitPlayEnd()
        {
            Owner.OnUnitEnd(UnitType);
        }

        #endregion
    }

    public abstract class DIYVideoPlayBaseUnit<T> : DIYVideoPlayBaseUnit
    {
        protected abstract List<T> UnitDatas { get; }

        /// <summary>
        /// Advances only in PrepareNext and is never reset, so each data item is prepared at most
        /// once per unit instance.
        /// </summary>
        private int _nextDataIndex;
        private T _unitData;

        private bool IsOver
        {
            get { return _nextDataIndex >= UnitDatas.Count; }
        }

        protected DIYVideoPlayBaseUnit(DIYVideoUnitType unitType) : base(unitType)
        {
        }

        public override void PrepareNext()
        {
            if (IsOver)
            {
                return;
            }

            _unitData = UnitDatas[_nextDataIndex];
            _nextDataIndex ++;

            Prepare(_unitData);
        }

        public override void PlayNext()
        {
            // With no item prepared yet, both notices are sent back to back so the owner moves on
            // past this unit.
            if (_unitData == null)
            {
                OnUnitPlayWillEnd();
                OnUnitPlayEnd();
                return;
            }

            Play(_unitData);
        }

        protected abstract void Prepare(T unitData);

        protected abstract void Play(T unitData);
    }
}
