/*
 * Scene module that adds nothing to TallenorSceneModuleBase; all its behaviour is inherited.
 */
using UnityEngine;
using ZenmeNia;


namespace Game
{
public class IntroSceneModule : TallenorSceneModuleBase 
{
	}
}
