/*
 * Marks a GameObject with a HairsalonCategory value set on the component.
 */
using UnityEngine;

public class HairsalonCategoryTag : MonoBehaviour 
{

	public HairsalonCategory category;
}
