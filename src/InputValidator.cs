/*
 * Checks an InputField's text against a list of serialized rules and shows validIcon or
 * invalidIcon on the child ValidationImage. Validate resets the result, runs every rule and
 * combines them with AND, so an empty rule list counts as valid; FormHandler reads IsValid after
 * calling it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;

[System.Serializable]
public class InputValidation
{
	public ValidationType type;
	public string param;
}

[RequireComponent(typeof(InputField))]
public class InputValidator : MonoBehaviour
{
	public InputValidation[] validations;

	public Sprite validIcon;
	public Sprite invalidIcon;

	private InputField field;
	private Image validationImage;

	private bool isValid;
	public bool IsValid {get {return isValid;}}

	void Start()
	{
		field = GetComponent<InputField>();
		validationImage = transform.FindChild("ValidationImage").GetComponent<Image>();
	}

	public void Validate()
	{
		isValid = true;

		for(int i = 0; i < validations.Length; i++)
		{
			if(!CheckComplianceWith(validations[i]))
			{
				isValid = false;
			}
		}

		UpdateValidationImage();
	}

	bool CheckComplianceWith(InputValidation validation)
	{
		switch(validation.type)
		{
		case ValidationType.NotEmpty:
			return field.text.Length > 0;
		case ValidationType.MaxLength:
			// param must parse as an integer or int.Parse throws; with param "20", a 21-character
			// text fails.
			return field.text.Length <= int.Parse(validation.param);
		case ValidationType.MinLength:
			return field.text.Length >= int.Parse(validation.param);	
		case ValidationType.Email:
			return System.Text.RegularExpressions.Regex.IsMatch(field.text,
			                                                    @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
			                                                    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
		}

		// A type with no case here fails validation.
		return false;
	}

	void UpdateValidationImage()
	{
		// Enabling the image here makes the icon visible from the first Validate onward.
		validationImage.enabled = true;
		validationImage.sprite = (isValid) ? validIcon : invalidIcon;
	}
}
