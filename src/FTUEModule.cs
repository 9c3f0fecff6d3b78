using ZenmeNia;
using Game.DIY;
using strange.extensions.injector;
using strange.extensions.mediation;

/// <summary>
/// Module container for the FTUE feature; it adds no bindings of its own.
/// </summary>
public class FTUEModule : TallenorModuleBase
{
  
}
