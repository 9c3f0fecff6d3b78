/*
 * Module type with no members of its own beyond TallenorModuleBase.
 */
using ZenmeNia;
using Game.DIY;

public class FTUEModule : TallenorModuleBase
{
  
}
