using UnityEngine;

/// <summary>
/// The base class for all UI containers that need to display datas. 
/// It aims to be inherited by any GameObject that needs to listen for data changes to update the display
/// </summary>
/// <typeparam name="T">The type of element the GameObject's display will represent</typeparam>
public abstract class GenericDisplay<T> : BaseGenericDisplay
{
	/// <summary>
	/// Setting Model always calls UpdateDisplay, even when the same value is assigned again, so
	/// overrides must tolerate repeated calls.
	/// </summary>
	private T model;
	
	/// <summary>
	/// An abstract method to implement for overriding purposes.
	/// It will be called when the model has been updated to update the display of the object.
	/// </summary>
	public abstract void UpdateDisplay ();
	
	/// <summary>
	/// The model of the GameObject, it will be linked to the display of the element.
	/// </summary>
	/// <value>The model.</value>
	public T Model {
		get {
			return model;
		}
		set {
			// The value is stored before UpdateDisplay runs, so overrides read the new model.
			model = value;
			UpdateDisplay ();
		}
	}
}
