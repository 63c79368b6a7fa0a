/*
 * Builds PlayerAvatar models from AvatarsManager.Instance.Avatars and hands them to the vertical
 * list through SetAvatarButtonsList, which passes them on to SetModels. LoadImages keeps every
 * avatar in manager order, while LoadImagesRegistration keeps only avatars whose unlock condition
 * contains "starter". Each call replaces the list's models with the new set.
 */
using UnityEngine;
using System.Collections.Generic;
using Obtebex.DataStructs;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(VerticalList))]
public class AvatarsFeed : VerticalListFeed<PlayerAvatar> {

	/// <summary>
	/// Set the avatars list
	/// </summary>
	/// <param name="avatarsList">List of avatars.</param>
	void SetAvatarButtonsList(List<PlayerAvatar> avatarsList) {
		SetModels(avatarsList);
	}

    /// <summary>
    /// Load the avatars
    /// </summary>
    public void LoadImages()
    {

        List<PlayerAvatar> avatarsModels = new List<PlayerAvatar>();

        foreach (AvatarImage avatar in AvatarsManager.Instance.Avatars)
        {

            PlayerAvatar pa = new PlayerAvatar();
            // Only the image URL, id and type are copied; the unlock condition and unlock value
            // stay in AvatarsManager, and the button looks them up again by id.
            pa.imageString = avatar.imageUrl;
            pa.id = avatar.id;
            pa.avatarType = avatar.type;

            avatarsModels.Add(pa);

        }

        SetAvatarButtonsList(avatarsModels);
    }

    /// <summary>
    /// Load the avatars for the registration screen
    /// </summary>
    public void LoadImagesRegistration()
    {

        List<PlayerAvatar> avatarsModels = new List<PlayerAvatar>();

        foreach (AvatarImage avatar in AvatarsManager.Instance.Avatars)
        {

            // Contains is a substring test, so any condition text that includes "starter"
            // qualifies. A null unlockCondition would throw here and stop the whole load.
            if (avatar.unlockCondition.Contains("starter"))
            {

                PlayerAvatar pa = new PlayerAvatar();
                pa.imageString = avatar.imageUrl;
                pa.id = avatar.id;
                pa.avatarType = avatar.type;

                avatarsModels.Add(pa);

            }

        }

        SetAvatarButtonsList(avatarsModels);

    }

}
