/*
 * Marks an object with a single public name string set in the Inspector.
 */
using UnityEngine;

public class PurchaseTutorialIdentifier : MonoBehaviour
{
	public string IdentifierName;
}
