/*
 * Marks a scene spot for a home item type and exposes the action position.
 */
using UnityEngine;

public class ActionPlace : MonoBehaviour
{
	[SerializeField] 
	private EHomeItem _homeItemType;
	public EHomeItem HomeItemType => _homeItemType;
	
	[SerializeField] 
	private Transform _actionTransform;
	
	public Vector3 ActionPosition => _actionTransform.position;
}
