/*
 * Registers the five salon signals when the salon scene starts and removes the same five when it
 * is cleaned up. Views in the scene inject these signals, so they need this binding before they
 * can listen. The data hooks add nothing beyond the base class.
 */
using UnityEngine;
using ZenmeNia;

/// <summary>
/// Hairsalon scene module.
/// </summary>
public class HairsalonSceneModule : TallenorSceneModuleBase {
    protected override void InitSignals() {
        base.InitSignals();
        Bind<HairSalonToNextStepSignal>();
        Bind<HairSalonPlayCompletePSSignal>();
        Bind<HairSalonSwitchAnimationSignal>();
        Bind<HairSalonPutdownHairSignal>();
        Bind<HairSalonStopGuideSignal>();
    }

    protected override void CleanSignals() {
        base.CleanSignals();
        Unbind<HairSalonToNextStepSignal>();
        Unbind<HairSalonPlayCompletePSSignal>();
        Unbind<HairSalonSwitchAnimationSignal>();
        Unbind<HairSalonPutdownHairSignal>();
        Unbind<HairSalonStopGuideSignal>();
    }

    protected override void InitDatas() {
        base.InitDatas();
    }

    protected override void CleanDatas() {
        base.CleanDatas();
    }
}
