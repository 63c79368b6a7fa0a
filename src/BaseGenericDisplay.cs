/*
 * Empty abstract MonoBehaviour base; being abstract, it cannot be added as a component.
 */
using UnityEngine;

public abstract class BaseGenericDisplay: MonoBehaviour{

	protected BaseGenericDisplay(){}

}
