/*
 * Collects the InputFields under this object and validates each one through its InputValidator on
 * submit; when all of them pass, it sends a Hashtable mapping each field's name to its text to
 * methodToCall on receiver via SendMessage.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class FormHandler : MonoBehaviour
{	
	public GameObject receiver;
	public string methodToCall;
	private InputField[] fields;
	private Button submit;


	private Hashtable formData = new Hashtable();

	void Start()
	{
		fields = GetComponentsInChildren<InputField>();
	}

	bool DataIsValid()
	{
		bool res = true;
		// Every field is validated even after one fails, so each field shows its own icon.
		for(int i = 0; i < fields.Length; i++)
		{
			InputValidator validator = fields[i].GetComponent<InputValidator>();
			validator.Validate();
			if(!validator.IsValid)
			{
				res = false;
			}
		}

		Debug.Log ("Form valid : " + res);

		return res;
	}

	public void SubmitData()
	{
		if(DataIsValid())
		{
			for(int i = 0; i < fields.Length; i++)
			{
				// The Hashtable is reused across submits, and fields that share a name overwrite
				// one another's entry.
				formData[fields[i].name] = fields[i].text;
			}

			if(receiver != null)
			{
				receiver.SendMessage(methodToCall, formData);
			}
		}
	}
}
