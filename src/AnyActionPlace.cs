/*
 * Tags a scene object with an EAnyType category set in the inspector.
 */
using UnityEngine;

public class AnyActionPlace : MonoBehaviour
{
	[SerializeField] 
	private EAnyType _type;
	
	public EAnyType Type => _type;
}
