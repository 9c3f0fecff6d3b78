/*
 * Shares the currently selected dress-up category ID through one static instance.
 */
using ZenmeNia;
using UnityEngine;

public class DressupData
{
    public string CateGoryID;
    public static readonly DressupData instance = new DressupData();
   
}
